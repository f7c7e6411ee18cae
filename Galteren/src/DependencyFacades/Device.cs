/*
 * Answers platform questions from Xamarin.Essentials at the moment of each call: network
 * reachability, cellular use, which mobile OS is running, and whether the OS version is recent
 * enough for the PDF viewer. An instance holds no state, and Init just returns a new one.
 */
using Xamarin.Essentials;
using System.Linq;
using System;

namespace Galteren.DependencyFacades
{
    public class Device
    {
        public static Device Init()
        {
            return new Device();
        }

        public bool IsNetworkAvailable()
        {
            switch (Connectivity.NetworkAccess)
            {
                // Local-only access also counts as available, so true does not guarantee the
                // internet is reachable.
                case NetworkAccess.Internet: return true;
                case NetworkAccess.ConstrainedInternet: return true;
                case NetworkAccess.Local: return true;
                default: return false;
            }
        }

        /// <summary>
        /// True when any active connection profile is cellular, even if other profiles are active
        /// too.
        /// </summary>
        public bool IsCellularDataEnabled() { return Connectivity.ConnectionProfiles.Any(x => x == ConnectionProfile.Cellular); }

        public bool IsAndroid() { return DeviceInfo.Platform.Equals(DevicePlatform.Android); }

        public bool IsIos() { return DeviceInfo.Platform.Equals(DevicePlatform.iOS); }

        public bool IsUpEnoughForPdfViewerControl (ref string ErrorText)
        {
            // Cleared first so a caller sees an empty message whenever the check passes.
            ErrorText = "";

            if (DeviceInfo.Platform.Equals(DevicePlatform.Android))
            {
                // For example, Android 4.4 compares below 5.0 and fails. Platforms other than
                // Android and iOS are not checked and return true.
                if (DeviceInfo.Version.CompareTo(new Version("5.0")) < 0)
                {
                    ErrorText = "The operating system on this phone is too old for the PDF Viewer component.";
                    return false;
                }
            }
            else if (DeviceInfo.Platform.Equals(DevicePlatform.iOS))
            {
                if (DeviceInfo.Version.CompareTo(new Version("9.0")) < 0)
                {
                    ErrorText = "The operating system on this phone is too old for the PDF Viewer component.";
                    return false;
                }
            }

            return true;
        }
    }
}
