// Stand-in for Xamarin.Essentials AppInfo, DeviceInfo, DeviceDisplay, Connectivity and Battery: an Android phone whose state StandIn holds.
using System;
using System.Collections.Generic;

namespace Xamarin.Essentials
{
    public enum AppTheme { Unspecified, Light, Dark }

    public static class AppInfo
    {
        /// <summary>
        /// Fixed in this stub; the library reports the installed app's version.
        /// </summary>
        public static string VersionString => "1.0";
        public static AppTheme RequestedTheme => StandIn.Theme;
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;
        DevicePlatform(string name) { this.name = name; }
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        public bool Equals(DevicePlatform other) => name == other.name;
        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name ?? "";
    }

    /// <summary>
    /// Every value is fixed as an Android 11 phone whatever the host runs on, where the library
    /// reads them from the device.
    /// </summary>
    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static Version Version => new Version(11, 0);
        public static string VersionString => "11";
        public static string Manufacturer => "Stand-in";
        public static string Model => "GalterenHost";
        public static string Name => "Stand-in phone";
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density) { Width = width; Height = height; Density = density; }
        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 2340, 2.75);
    }

    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public enum ConnectionProfile { Unknown, Bluetooth, Cellular, Ethernet, WiFi }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => StandIn.NetworkOn ? NetworkAccess.Internet : NetworkAccess.None;
        public static IEnumerable<ConnectionProfile> ConnectionProfiles =>
            StandIn.NetworkOn ? new[] { ConnectionProfile.WiFi, ConnectionProfile.Cellular } : new ConnectionProfile[0];
    }

    public enum BatteryState { Unknown, Charging, Discharging, Full, NotCharging, NotPresent }

    public class BatteryInfoChangedEventArgs : EventArgs
    {
        public BatteryInfoChangedEventArgs(double level, BatteryState state) { ChargeLevel = level; State = state; }
        public double ChargeLevel { get; }
        public BatteryState State { get; }
    }

    public static class Battery
    {
        /// <summary>0.0 to 1.0.</summary>
        public static double ChargeLevel => StandIn.BatteryLevel;
        public static BatteryState State => StandIn.Charging ? BatteryState.Charging : BatteryState.Discharging;
        public static event EventHandler<BatteryInfoChangedEventArgs> BatteryInfoChanged;

        /// <summary>
        /// BatteryInfoChanged fires only when this is called, never from a real change in charge as
        /// in the library.
        /// </summary>
        internal static void OnChanged() => BatteryInfoChanged?.Invoke(null, new BatteryInfoChangedEventArgs(ChargeLevel, State));
    }
}
