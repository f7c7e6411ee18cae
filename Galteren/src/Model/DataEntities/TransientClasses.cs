using Galteren.Utility;
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace Galteren.Model.DataEntities
{

    /// <summary>
    /// Represents a response option, with the option name and whether or not
    /// said option is currently checked 
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class CheckedResponse
    {
        public bool IsChecked { get; set; }

        /// <summary>
        /// The option name that is shown next to the checkbox.
        /// </summary>
        public String Description { get; set; }

        public CheckedResponse() { }

        public CheckedResponse(bool isChecked, string desc)
        {
            IsChecked = isChecked;
            Description = desc;
        }

        public override String ToString()
        {
            return $"IsChecked: {IsChecked}, Desc: {Description}";
        }

        #region Debugger

        private String DebuggerDisplay => $"IsChecked: {IsChecked}, Desc: {Description}";

        #endregion
    }

    /// <summary>
    /// A class to encapsulate data about the mobile device it's running on.
    /// This includes details about the manufacturer, model, release, OS, width,
    /// height, etc. Also holds username information. 
    /// </summary>
    public class MobileInfo
    {
        /// <summary>
        /// Device Name. Should line up with vehicle ID in vehicle information table.
        /// </summary>
        public String DeviceName { get; set; }

        /// <summary>
        /// The mobile device's manufacturer. Used for displaying information to provider as well as trouble shooting.
        /// </summary>
        public String Manufacturer { get; set; }

        /// <summary>
        /// The mobile device's model. Used for displaying information to provider as well as trouble shooting.
        /// </summary>
        public String Model { get; set; }

        /// <summary>
        /// The mobile device's OS version. Used for checking for OS updates in case of an emergency. 
        /// </summary>
        public String Release { get; set; }

        /// <summary>
        /// The mobile device's operating system. Used for displaying information to provider as well as trouble shooting.
        /// </summary>
        public String OS { get; set; }

        /// <summary>
        /// The mobile device's screen width. Used for testing and trouble shooting.
        /// </summary>
        public double ScreenWidth { get; set; }

        /// <summary>
        /// The mobile device's screen height. Used for testing and trouble shooting.
        /// </summary>
        public double ScreenHeight { get; set; }

        /// <summary>
        /// The density of the device used for determining actual diply density in pixels
        /// </summary>
        public double Density { get; set; }

        /// <summary>
        /// This Galteren version's major number.
        /// </summary>
        public int MajorVersionNumber { get; set; }

        /// <summary>
        /// This Galteren version's minor control number.
        /// </summary>
        public int MinorVersionNumber { get; set; }

        /// <summary>
        /// This Galteren version's patch number.
        /// </summary>
        public int PatchVersionNumber { get; set; }

        /// <summary>
        /// The person using the device's Username. Useful for identifying who has
        /// the device as well as determining who's device it is.
        /// </summary>
        public String Username { get; set; }

        /// <summary>
        /// The person using the device's name (First, Middle, Last, with formatting).
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// The IpAddress to connect to the rescue unit with.
        /// </summary>
        public string IpAddress { get; set; }

        /// <summary>
        /// The port to connect to the rescue unit with.
        /// </summary>
        public string Port { get; set; }

        public MobileInfo() { }

        /// <summary>
        /// Load the container with the mobile device's information that was
        /// specified when the method was invoked.
        /// </summary>
        public MobileInfo(string manufacturer, string model, string release, string os, double screenWidth, double screenHeight, string version, string username, string name, string ipAddress, string port, string deviceName, double density)
        {
            Manufacturer = manufacturer;
            this.Model = model;
            Release = release;
            OS = os;
            ScreenWidth = screenWidth;
            ScreenHeight = screenHeight;
            Username = username;
            Name = name;
            SplitVersionNumber(version);
            IpAddress = ipAddress;
            Port = port;
            DeviceName = deviceName;
            Density = density;
        }

        /// <summary>
        /// Overrides tostring for specified purposes.
        /// </summary>
        /// <returns>A string used in JSON for this object.</returns>
        public override string ToString()
        {
            // Both versions are printed as they stand: Release is the OS version and the three
            // numbers are the app version.
            return "MOBILEINFO( Manufacturer: " + this.Manufacturer + ", Model: " + this.Model + ", DeviceName: "+ 
                this.DeviceName + ", "+ String.Format("OS: {0} Version: {1}, Width: {2}, Height: {3}, Density: {4}, ", OS, Release, ScreenWidth, ScreenHeight, Density) + String.Format("App Version: {0}.{1}.{2}, ", MajorVersionNumber, MinorVersionNumber, PatchVersionNumber) + "Username: " + Username + ", Name: " + Name + ", IpAddress: " + IpAddress +
                ", Port: " + Port + ")";
        }

        /// <summary>
        /// Splits three version number from a string 
        /// </summary>
        /// <param name="version">string version number</param>
        private void SplitVersionNumber(string version)
        {
            // Only the first three dot-separated parts are read and any further parts are ignored.
            // A part that is not an integer becomes 0, and a null or blank string leaves all three
            // numbers at 0. For example, "2.x.7.1" gives major 2, minor 0 and patch 7.
            string[] vNums;
            if (!String.IsNullOrWhiteSpace(version))
            {
                vNums = version.Split('.');
                // String.Split always returns at least one element, so this early return never
                // happens.
                if (vNums.Length < 1)
                {
                    return;
                }
                else
                {
                    if (!int.TryParse(vNums[0], out int number))
                    {
                        number = 0;
                    }
                    this.MajorVersionNumber = number;
                }

                // For "3" only the major number is set, and minor and patch stay at their previous
                // values, which are 0 after construction.
                if (vNums.Length < 2)
                {
                    return;
                }
                else
                {
                    if (!int.TryParse(vNums[1], out int number))
                    {
                        number = 0;
                    }
                    this.MinorVersionNumber = number;
                }

                if (vNums.Length < 3)
                {
                    return;
                }
                else
                {
                    if (!int.TryParse(vNums[2], out int number))
                    {
                        number = 0;
                    }
                    this.PatchVersionNumber = number;
                }
            }
        }

        /// <summary>
        /// Determines if the mobile info is of an equal or later version to
        /// the three numbers passed in. Thinks that numbers passed in and already
        /// there are greater than 0.
        /// Returns true if current version is later or equal to the verion number passed in
        /// </summary>
        /// <param name="major">major version number</param>
        /// <param name="minor">minor version number</param>
        /// <param name="patch">patch version number</param>
        public bool IsVersionLaterOrEqualTo(int major, int minor, int patch)
        {
            // The comparison goes major first, then minor, then patch. A higher level decides the
            // result without looking at the lower ones, and equal versions return true. For
            // example, 2.0.0 is later than 1.9.9, and 1.4.2 is not later than or equal to 1.5.0.
            if (this.MajorVersionNumber > major)
            {
                return true;
            }
            else if (this.MajorVersionNumber == major)
            {
                if (this.MinorVersionNumber > minor)
                {
                    return true;
                }
                else if (this.MinorVersionNumber == minor)
                {
                    if (this.PatchVersionNumber > patch)
                    {
                        return true;
                    }
                    else if (this.PatchVersionNumber == patch)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
    }

    [Serializable]
    public class NameDto
    {
        /// <summary>
        /// IgnoreAndPopulate leaves "" out when serializing and fills it back in when a property is
        /// missing on deserialize, so Name never comes back null from JSON.
        /// </summary>
        [DefaultValueAttribute("")]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public String Name { get; set; }

        [DefaultValueAttribute("")]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public String UserCode { get; set; }

        /// <summary>
        /// Empty strings rather than null keep this in line with the DefaultValue attributes above.
        /// </summary>
        public NameDto() { Name = ""; UserCode = ""; }

        public NameDto(String name, String userCode) { Name = name; UserCode = userCode; }

        public override String ToString()
        {
            return $"UserCode: {UserCode}, Name: {Name}";
        }
    }
}
