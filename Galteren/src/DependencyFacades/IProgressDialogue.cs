using CancelEventHandler = System.ComponentModel.CancelEventHandler;

namespace Galteren.DependencyFacades
{
    // public ProgressDialog interface
    public interface IProgressDialogue
    {
        /* show the progress dialogue with the specified title and content */
        void Show(string title, string content);

        // modify the content of the dialogue according to  the operation's state
        // and gui updates
        void UpdateContent(string content);

        /* hide the dialogue */
        void Dismiss();
    }
}
