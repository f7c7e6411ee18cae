/*
 * Opens the platform map app at a visit's client address. It uses the street address when one is
 * present and falls back to the stored coordinates otherwise. An exception while building or
 * opening the place, including a null address, ends in a dismissible alert.
 */
using Galteren.DataEntities;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Galteren.DependencyFacades
{
    internal static class MapHelper
    {
        public static async Task NavigateTo(Visit visit)
        {
            Address address = visit.ClientAddress;

            try
            {
                // The street address wins even when coordinates exist. The country is fixed, and
                // Addr2 is appended to Addr1 after a space.
                if (!string.IsNullOrWhiteSpace(address.Addr1))
                {
                    Placemark place = new Placemark
                    {
                        CountryName = "United States",
                        AdminArea = address.State,
                        Thoroughfare = address.Addr1 + " " + address.Addr2,
                        Locality = address.City,
                        PostalCode = address.Zip
                    };

                    var options = new MapLaunchOptions { Name = address.Addr1, NavigationMode=NavigationMode.None };

                    await Map.OpenAsync(place, options);
                }
                else if (address.Lat != 0 && address.Lon != 0)
                {
                    Location location = new Location(address.Lat, address.Lon);

                    var options = new MapLaunchOptions { Name = address.Addr1, NavigationMode = NavigationMode.None };

                    await Map.OpenAsync(location, options);
                }
            }
            catch
            {
                await Alert.NotifyDismissible("Alert", "Address seems invalid. Maps couldn't be opened.");
            }
        }
    }
}
