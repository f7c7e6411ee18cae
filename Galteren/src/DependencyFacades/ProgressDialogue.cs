/*
 * Shows a platform progress dialog and can run a countdown inside it that calls a callback when
 * time runs out. One lazily created one-second timer drives TimeoutTimer, which keeps the seconds
 * left in shared static state. Content updates and the callback are posted to the main thread.
 * Dismiss stops the timer before closing the dialog, so the countdown ends with the dialog.
 */
using Galteren.TestingFacade;
using System;
using System.Timers;
using Xamarin.Forms;

namespace Galteren.DependencyFacades
{
    internal static class ProgressDialogue
    {
        private static readonly IProgressDialogue Dialogue = BackingFactory.Create<IProgressDialogue>(new CustomProgressDialogue());
        public static Action TimerElapsed;
        private static Timer _timeout;
        private static class TimeoutTimer
        {
            private static int timeLeft;
            public static void Start (int seconds, Action timerElapsed)
            {
                // "Infinity"
                if (seconds >= 0)
                {
                    // A negative seconds value skips the countdown and leaves the dialog open with
                    // no timeout. The callback is kept in the shared TimerElapsed, so a later
                    // start replaces it.
                    ProgressDialogue.TimerElapsed = timerElapsed;
                    timeLeft = seconds;

                    ProgressDialogue.Timeout.Start();
                }
            }

            public static void Stop ()
            {
                if (ProgressDialogue.Timeout.Enabled) { ProgressDialogue.Timeout.Stop(); }
            }
            public static void PerSecondElapsed (object sender, ElapsedEventArgs e)
            {
                // For example, with 3 seconds the dialog first shows 3, then the ticks show 2, 1
                // and 0, and the fourth tick stops the timer and runs the callback. With 0
                // seconds, the callback fires on the first tick.
                if (timeLeft > 0)
                {
                    timeLeft--;

                    // System.Timers raises Elapsed on a thread-pool thread, so UI work is posted
                    // to the main thread.
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        ProgressDialogue.UpdateContent("Max time remaining: " + timeLeft.ToString());
                    });
                }
                else
                {
                    Stop();
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(ProgressDialogue.TimerElapsed);
                }
            }
        }

        private static Timer Timeout
        {
            get 
            {
                if (_timeout == null)
                {
                    // AutoReset keeps the timer ticking every second until it is stopped. The
                    // handler is attached only at creation, so repeated starts never add a second
                    // one.
                    _timeout = new Timer(interval: 1000); // once every second
                    _timeout.Elapsed += ProgressDialogue.TimeoutTimer.PerSecondElapsed;
                    _timeout.AutoReset = true;
                }
                return _timeout;
            }
        }

        public static void ShowWithTimeout(string title, int seconds, Action timerElapsed = null)
        {
            // A null callback becomes DoNothing, so the expiry tick always has an action to post.
            timerElapsed = timerElapsed ?? (DoNothing);
            Show(title, "Max time remaining: " + seconds.ToString());
            TimeoutTimer.Start(seconds, timerElapsed);
        }

        public static void Show(string title, string content = "Please wait...") { Dialogue.Show(title, content); }
        public static void Dismiss() { TimeoutTimer.Stop(); Dialogue.Dismiss(); }
        private static void UpdateContent(string content) { Dialogue.UpdateContent(content); }
        private static void DoNothing() { }
    }

    public class CustomProgressDialogue : IProgressDialogue
    {
        /// <summary>
        /// The platform implementation is resolved when an instance is created, which
        /// ProgressDialogue's static field does once.
        /// </summary>
        IProgressDialogue ipd = DependencyService.Get<IProgressDialogue>();
        void IProgressDialogue.Show(string title, string content) { ipd.Show(title, content); }
        void IProgressDialogue.UpdateContent(string content) { ipd.UpdateContent(content); }
        void IProgressDialogue.Dismiss() { ipd.Dismiss(); }
    }
}
