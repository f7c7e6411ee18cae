// Stand-in for Xamarin.Essentials Permissions, Geolocation, MediaPicker and FileSystem: answers, GPS and camera come from StandIn.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message) { }
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException(string message) : base(message) { }
    }

    public static class Permissions
    {
        public abstract class BasePermission { }
        public class Camera : BasePermission { }
        public class LocationWhenInUse : BasePermission { }
        public class Microphone : BasePermission { }

        /// <summary>
        /// Checking gives the same preset answer that RequestAsync does, with no prompt.
        /// </summary>
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            Task.FromResult(StandIn.Answer(typeof(TPermission)));

        /// <summary>The user answers with the permission's StandIn answer.</summary>
        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() =>
            Task.FromResult(StandIn.Answer(typeof(TPermission)));

        internal static void Demand<TPermission>() where TPermission : BasePermission
        {
            if (StandIn.Answer(typeof(TPermission)) != PermissionStatus.Granted)
                throw new PermissionException($"{typeof(TPermission).Name} permission was not granted");
        }
    }

    public class Location
    {
        public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public static class Geolocation
    {
        /// <summary>Throws FeatureNotEnabledException when the GPS is off.</summary>
        public static Task<Location> GetLocationAsync()
        {
            Permissions.Demand<Permissions.LocationWhenInUse>();
            if (!StandIn.GpsOn)
                throw new FeatureNotEnabledException("Location services are not enabled on device.");
            return Task.FromResult(new Location(StandIn.Latitude, StandIn.Longitude));
        }
    }

    public class FileResult
    {
        public FileResult(string fullPath) { FullPath = fullPath; }
        public string FullPath { get; }
        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public static class MediaPicker
    {
        /// <summary>The photo is StandIn.CameraImagePath; none: the user cancelled (null).</summary>
        public static Task<FileResult> CapturePhotoAsync()
        {
            Permissions.Demand<Permissions.Camera>();
            var path = StandIn.CameraImagePath;
            return Task.FromResult(string.IsNullOrEmpty(path) ? null : new FileResult(Path.GetFullPath(path)));
        }
    }

    public static class FileSystem
    {
        /// <summary>The folder named by GALTEREN_DATA, else Galteren under the user's local application data; created if missing.</summary>
        public static string AppDataDirectory
        {
            get
            {
                // Unlike Xamarin.Essentials, where the platform fixes this folder, this property
                // reads the environment variable on every access, so a change redirects later
                // reads and writes.
                var dir = Environment.GetEnvironmentVariable("GALTEREN_DATA");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Galteren");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }
}
