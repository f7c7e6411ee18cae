/*
 * Wraps sync or Task-returning typed delegates in a command object and stores it as Backing on the
 * base ExclusiveCommand type.
 */
using System;
using System.Threading.Tasks;
using Galteren.Utility;
using Xamarin.Forms;

sealed class ExclusiveCommand<T> : Galteren.Utility.ExclusiveCommand
{
    /// <summary>
    /// Leaves Backing unassigned.
    /// </summary>
    public ExclusiveCommand() { }

    public ExclusiveCommand(
        Action<T> execute,
        Func<T, bool> canExecute)
    { Backing = new Command<T>(execute, canExecute); }

    public ExclusiveCommand(
        Action<T> execute)
    { Backing = new Command<T>(execute); }

    /// <summary>
    /// Task-returning delegates go to AsyncCommand&lt;T&gt; rather than the Xamarin.Forms
    /// Command&lt;T&gt;.
    /// </summary>
    public ExclusiveCommand(
        Func<T, Task> execute,
        Func<T, bool> canExecute)
    { Backing = new AsyncCommand<T>(execute, canExecute); }

    public ExclusiveCommand(
        Func<T, Task> execute)
    { Backing = new AsyncCommand<T>(execute); }
}
