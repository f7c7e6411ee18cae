using Galteren.DataEntities;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Galteren.DependencyFacades
{
    internal static class MapHelper
    {
        public static async Task NavigateTo(Visit visit)
        {
            // A null ClientAddress throws before the try block and is not caught.
            Address here = visit.ClientAddress;

            try
            {
                // A street line wins over coordinates. With no street and a zero latitude or
                // longitude, nothing happens and no alert is shown.
                if (!string.IsNullOrWhiteSpace(here.Addr1))
                {
                    Placemark place = new Placemark
                    {
                        CountryName = "United States",
                        AdminArea = here.State,
                        Thoroughfare = here.Addr1 + " " + here.Addr2,
                        Locality = here.City,
                        PostalCode = here.Zip
                    };

                    var options = new MapLaunchOptions { Name = here.Addr1, NavigationMode=NavigationMode.None };

                    await Map.OpenAsync(place, options);
                }
                else if (here.Lat != 0 && here.Lon != 0)
                {
                    Location location = new Location(here.Lat, here.Lon);

                    var options = new MapLaunchOptions { Name = here.Addr1, NavigationMode = NavigationMode.None };

                    await Map.OpenAsync(location, options);
                }
            }
            catch
            {
                // Any failure, including no usable map app, ends up here.
                await Alert.NotifyDismissible("Alert", "Address seems invalid. Maps couldn't be opened.");
            }
        }
    }
}
