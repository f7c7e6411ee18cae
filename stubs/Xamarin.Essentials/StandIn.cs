// Stand-in for Xamarin.Essentials: the phone's OS services, held in StandIn and set by the stand-in phone (stubs/GalterenHost).
using System;
using System.Collections.Generic;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The stand-in device's state, set by the host, and what the phone does outside the app.
    /// </summary>
    public static class StandIn
    {
        public static double BatteryLevel { get; private set; } = 1.0;
        public static bool Charging { get; private set; }
        public static bool GpsOn { get; set; } = true;
        public static double Latitude { get; set; } = 40.0;
        public static double Longitude { get; set; } = -75.0;
        public static bool NetworkOn { get; set; } = true;
        /// <summary>The image file the camera returns; null: the user cancels the camera.</summary>
        public static string CameraImagePath { get; set; }
        /// <summary>The WAV file the microphone hears; null: silence.</summary>
        public static string MicrophoneWavPath { get; set; }
        public static AppTheme Theme { get; set; } = AppTheme.Light;
        /// <summary>The user's answer for each permission type (Permissions.Camera ...); a missing one is Granted.</summary>
        public static readonly Dictionary<Type, PermissionStatus> PermissionAnswers = new Dictionary<Type, PermissionStatus>();

        /// <summary>What the phone did outside the app: an e-mail composed, a map opened, a number dialled.</summary>
        public static event Action<string> DeviceAction;

        /// <summary>Sets the battery (level 0..1) and raises Battery.BatteryInfoChanged.</summary>
        public static void SetBattery(double level, bool charging)
        {
            BatteryLevel = Math.Max(0, Math.Min(1, level));
            Charging = charging;
            Battery.OnChanged();
        }

        internal static PermissionStatus Answer(Type permission) =>
            PermissionAnswers.TryGetValue(permission, out var status) ? status : PermissionStatus.Granted;

        internal static void Report(string action) => DeviceAction?.Invoke(action);
    }
}
