// Stand-in for Xamarin.Essentials Email, Map and PhoneDialer: the phone's other apps; each call is reported through StandIn.DeviceAction.
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Email
    {
        public static Task ComposeAsync(string subject, string body, params string[] to)
        {
            StandIn.Report($"E-mail composed to {string.Join(", ", to ?? new string[0])}: \"{subject}\" ({body?.Length ?? 0} characters)");
            return Task.CompletedTask;
        }
    }

    public class Placemark
    {
        public string CountryName { get; set; }
        public string AdminArea { get; set; }
        public string Thoroughfare { get; set; }
        public string Locality { get; set; }
        public string PostalCode { get; set; }
    }

    public enum NavigationMode { None, Default, Bicycling, Driving, Transit, Walking }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
        public NavigationMode NavigationMode { get; set; }
    }

    public static class Map
    {
        public static Task OpenAsync(Placemark placemark, MapLaunchOptions options)
        {
            var parts = new[] { placemark.Thoroughfare, placemark.Locality, placemark.AdminArea, placemark.PostalCode, placemark.CountryName }
                .Where(p => !string.IsNullOrWhiteSpace(p));
            // The options' NavigationMode is ignored here, while Xamarin.Essentials asks the map
            // app for directions when the mode is not None.
            StandIn.Report($"Map opened: {options?.Name} ({string.Join(", ", parts)})");
            return Task.CompletedTask;
        }

        public static Task OpenAsync(Location location, MapLaunchOptions options)
        {
            StandIn.Report($"Map opened: {options?.Name} ({location.Latitude}, {location.Longitude})");
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
                throw new ArgumentNullException(nameof(number));
            StandIn.Report($"Dialled {number}");
        }
    }
}
