/*
 * Declares a toast that shows a title and content for a given number of seconds.
 */
namespace Galteren.Utility
{
    internal interface IToast
    {
        void Show(string title, string content, int seconds);
    }
}
