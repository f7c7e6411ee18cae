/*
 * A typed command around an async delegate. ExecuteAsync awaits the delegate, and Execute starts
 * it without waiting (async void). CanExecute allows everything when no predicate was given.
 */
using System;
using System.Threading.Tasks;

namespace Galteren.Utility
{
    internal sealed class AsyncCommand<T> : AsyncCommand
    {
        private readonly Func<T, Task> execute;

        private readonly Func<T, bool> canExecute;

        public AsyncCommand(Func<T, Task> execute)
        {
            this.execute = execute;
        }

        public AsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public async Task ExecuteAsync(T parameter)
        {
            await execute(parameter);
        }

        public async void Execute(T parameter)
        {
            await ExecuteAsync(parameter);
        }

        public bool CanExecute(T parameter)
        {
            // A null predicate means the command is always enabled.
            return (canExecute == null || canExecute(parameter));
        }
    }
}
