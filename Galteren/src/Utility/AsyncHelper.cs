/*
 * Runs async code to completion from synchronous code, returning the result or rethrowing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Galteren.Utility
{
    public static class AsyncHelper
    {
        private static readonly TaskFactory _taskFactory = new
            TaskFactory(CancellationToken.None,
                TaskCreationOptions.None,
                TaskContinuationOptions.None,
                TaskScheduler.Default);

        public static TResult RunSync<TResult>(Func<Task<TResult>> func)
        {
            // The delegate starts on the thread pool with no captured context, so its awaits don't
            // need the blocked caller's thread. Unwrap gives the inner task, and GetResult
            // rethrows its original exception rather than an AggregateException.
            return _taskFactory
                .StartNew(func)
                .Unwrap()
                .GetAwaiter()
                .GetResult();
        }

        public static void RunSync(Func<Task> func)
        {
            _taskFactory
                .StartNew(func)
                .Unwrap()
                .GetAwaiter()
                .GetResult();
        }
    }
}
