using System;

namespace Galteren.Utility
{
    /// <summary>
    /// Inactivity lock: once enabled, a page touch notes activity, and after Timeout without any the
    /// app shows the login page in lock mode.
    /// </summary>
    internal static class Lock
    {
        public static bool IsEnabled { get; set; }

        /// <summary>
        /// Idle time before the app locks, read at each tick; tests may shorten it.
        /// </summary>
        public static TimeSpan Timeout { get; set; } = TimeSpan.FromMinutes(10);

        private static DateTime lastTouch = DateTime.UtcNow;

        public static void Touch()
        {
            lastTouch = DateTime.UtcNow;
        }

        public static void Start()
        {
            Touch();
            Xamarin.Forms.Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (IsEnabled && DateTime.UtcNow - lastTouch > Timeout)
                {
                    IsEnabled = false;
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() => GalterenApplication.MainApp.Lock());
                }
                return true;
            });
        }
    }
}
