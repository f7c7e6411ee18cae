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
        /// Idle time before the app locks; tests and the host may shorten it before Start.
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
            var tick = TimeSpan.FromTicks(Math.Min(TimeSpan.FromSeconds(1).Ticks, Math.Max(Timeout.Ticks / 4, TimeSpan.FromMilliseconds(10).Ticks)));
            Xamarin.Forms.Device.StartTimer(tick, () =>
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
