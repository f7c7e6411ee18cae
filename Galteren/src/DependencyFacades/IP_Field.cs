/*
 * Entry control whose keyboard is chosen by platform at construction: numeric on iOS, default on
 * Android, and left unchanged on any other platform.
 */
using Xamarin.Forms;

namespace Galteren.DependencyFacades
{
    public class IP_Field : Entry
    {
        public IP_Field()
        {
            if (GalterenApplication.Device.IsIos())
                SetupIOS();
            else if (GalterenApplication.Device.IsAndroid())
                SetupAndroid();
        }

        private void SetupIOS() => Keyboard = Keyboard.Numeric;

        private void SetupAndroid() => Keyboard = Keyboard.Default;
    }
}
