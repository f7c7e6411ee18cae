/*
 * ICommand extended with ExecuteAsync so callers can await a command's work.
 */
using System.Windows.Input;
using System.Threading.Tasks;

namespace Galteren.Utility
{
    internal interface IAsyncCommand : ICommand
    {
        Task ExecuteAsync(object parameter);
    }
}
