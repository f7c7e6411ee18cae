using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Galteren.Utility
{
    /// <summary>
    /// ICommand over a Command (for an Action) or an AsyncCommand (for an async delegate). While an
    /// asynchronous ExclusiveCommand runs anywhere in the app, other ExclusiveCommand executions are
    /// ignored, so a double tap never runs a command twice. A synchronous Action runs at once and
    /// holds nothing, so it may execute another command inside it.
    /// </summary>
    public class ExclusiveCommand : ICommand
    {
        private static int running;

        protected ICommand Backing { get; set; }

        protected ExclusiveCommand() { }

        public ExclusiveCommand(Action execute) { Backing = new Command(execute); }

        public ExclusiveCommand(Func<Task> execute) { Backing = new AsyncCommand(execute); }

        public ExclusiveCommand(Func<Task> execute, Func<bool> canExecute) { Backing = new AsyncCommand(execute, canExecute); }

        public ExclusiveCommand(Func<object, Task> execute) { Backing = new AsyncCommand(execute); }

        public ExclusiveCommand(Func<object, Task> execute, Func<object, bool> canExecute) { Backing = new AsyncCommand(execute, canExecute); }

        public event EventHandler CanExecuteChanged
        {
            add { Backing.CanExecuteChanged += value; }
            remove { Backing.CanExecuteChanged -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return Backing.CanExecute(parameter);
        }

        public async void Execute(object parameter)
        {
            if (running > 0)
                return;

            if (Backing is IAsyncCommand asyncBacking)
            {
                running++;
                try
                {
                    await asyncBacking.ExecuteAsync(parameter);
                }
                finally
                {
                    running--;
                }
            }
            else
            {
                Backing.Execute(parameter);
            }
        }
    }
}
