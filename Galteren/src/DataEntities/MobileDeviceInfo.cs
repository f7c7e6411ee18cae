/*
 * Caches hardware and screen details in static properties and combines them with the signed-in
 * user's details into a MobileInfo record. LoadDeviceInfo must run before LoadMobileInfo. Until
 * then, Manufacturer, Model, Release, OS and the screen sizes stay null or 0. The app version,
 * device name and density are read live on each call.
 */
using Galteren.Model.DataEntities;
using Xamarin.Essentials;

namespace Galteren.DataEntities
{
    internal static class MobileDeviceInfo
    {
        public static string DeviceName { get; set; }
        public static string Manufacturer { get; set; }
        public static string Model { get; set; }
        public static string Release { get; set; }
        public static string OS { get; set; }
        public static double ScreenWidth { get; set; }
        public static double ScreenHeight { get; set; }
        public static double Density { get; set; }
        public static string IpAddress { get; set; }


        public static string ConstructMobileDeviceInfo() { return LoadMobileInfo().ToString(); }

        public static MobileInfo LoadMobileInfo()
        {
            // The user fields come from GalterenApplication.GlobalModel.User, so that model and
            // its User must be set when this runs.
            return new MobileInfo(
                Manufacturer,
                Model,
                Release,
                OS,
                ScreenWidth,
                ScreenHeight,
                AppInfo.VersionString,
                GalterenApplication.GlobalModel.User.Username,
                GalterenApplication.GlobalModel.User.Name,
                GalterenApplication.GlobalModel.User.Ip,
                GalterenApplication.GlobalModel.User.Port,
                DeviceInfo.Name,
                DeviceDisplay.MainDisplayInfo.Density
                );
        }

        public static void LoadDeviceInfo()
        {
            Manufacturer = DeviceInfo.Manufacturer;
            Model = DeviceInfo.Model;
            OS = DeviceInfo.Platform.ToString();
            Release = DeviceInfo.VersionString;
            // Xamarin.Essentials reports these display sizes in pixels, not device-independent
            // units.
            ScreenWidth = DeviceDisplay.MainDisplayInfo.Width;
            ScreenHeight = DeviceDisplay.MainDisplayInfo.Height;
            DeviceName = DeviceInfo.Name;
            Density = DeviceDisplay.MainDisplayInfo.Density;
        }
    }
}
