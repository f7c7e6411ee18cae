/*
 * Shows a titled transient message for a number of seconds, three by default. The message is
 * forwarded through the IToast from BackingFactory to the IToast that Xamarin's DependencyService
 * supplies.
 */
using Galteren.TestingFacade;
using Xamarin.Forms;

namespace Galteren.Utility
{
    /// <summary>
    /// Front for transient messages; the platform's IToast does the showing.
    /// </summary>
    internal static class Toast
    {
        private static readonly IToast backingToast = BackingFactory.Create<IToast>(new CustomToast());

        public static void Show(string title, string content, int seconds = 3) { backingToast.Show(title, content, seconds); }
    }

    internal class CustomToast : IToast
    {
        /// <summary>
        /// Resolved once, when CustomToast is constructed.
        /// </summary>
        IToast toast = DependencyService.Get<IToast>();
        void IToast.Show(string title, string content, int seconds) { toast.Show(title, content, seconds); }
    }
}
