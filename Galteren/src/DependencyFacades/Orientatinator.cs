/*
 * Routes orientation queries and changes to the platform IOrientatinator, which DependencyService
 * resolves once when the class is first used.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Galteren.DependencyFacades
{
    /*
     * Portrait and Landscape
    */
    internal class Orientatinator
    {
        private static readonly IOrientatinator orient = DependencyService.Get<IOrientatinator>();

        public static Orientation GetOrientation()            { return orient.GetOrientation(); }
        public static void ChangeOrientation(Orientation target) { orient.ChangeOrientation(target); }

        public static void EnsureNaturalRotation(Orientation ori = Orientation.Portrait)
        {

            /*
             * this needs to be android specific
            */
            if (GalterenApplication.Device.IsAndroid())
            {

                // Only on Android does this rotate to the requested orientation (Portrait by
                // default) and then call Normalize; on other platforms it does nothing.
                orient.ChangeOrientation(ori);
                orient.Normalize();
            }
        }
    }
}
