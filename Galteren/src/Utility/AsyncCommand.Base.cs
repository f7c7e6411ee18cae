using System;
using System.Threading.Tasks;

namespace Galteren.Utility
{
    /// <summary>
    /// ICommand over an asynchronous delegate; Execute starts it, ExecuteAsync lets the caller wait.
    /// </summary>
    internal class AsyncCommand : IAsyncCommand
    {
        private readonly Func<object, Task> execute;

        private readonly Func<object, bool> canExecute;

        /// <summary>
        /// canExecute is never re-evaluated by anything here, so there is nothing to raise.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }

        protected AsyncCommand() { }

        public AsyncCommand(Func<Task> execute) : this(param => execute()) { }

        public AsyncCommand(Func<Task> execute, Func<bool> canExecute) : this(param => execute(), param => canExecute()) { }

        public AsyncCommand(Func<object, Task> execute)
        {
            this.execute = execute;
        }

        public AsyncCommand(Func<object, Task> execute, Func<object, bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute(parameter);
        }

        public Task ExecuteAsync(object parameter)
        {
            return execute(parameter);
        }

        public async void Execute(object parameter)
        {
            await ExecuteAsync(parameter);
        }
    }
}
