/*
 * Applies fixed per-platform size adjustments to buttons and pages in code.
 */
using Xamarin.Forms;

namespace Galteren.DependencyFacades
{
    internal static class PlatformScaling
    {
        /*
         * Some slight scaling and padding adjustments can be done in code.
        */
        public static void AdjustButtonSize(Button button)
        {
            if (GalterenApplication.Device.IsIos())
            {
                double padRate = 1.3;
                // Both branches scale the button's current rendered Width, so the result depends
                // on layout having run, and repeated calls compound. For example, a Width of 100
                // becomes 130 on iOS and 60 on Android.
                button.WidthRequest = button.Width * padRate;
            }
            else if (GalterenApplication.Device.IsAndroid())
            {
                double padRate = .6;
                button.WidthRequest = button.Width * padRate;
            }
        }

        public static void PadButtonWidth(Button button)
        {
            if (GalterenApplication.Device.IsIos())
            {
                double padAmount = 10;
                // Only iOS gets the extra 10 units; for example, a Width of 80 becomes a request
                // of 90.
                button.WidthRequest = button.Width + padAmount;
            }
        }

        public static void AdjustPageMargin(Page page)
        {
            if (GalterenApplication.Device.IsIos())
            {
                // On iOS, sets the top padding to 20 and keeps the other three sides.
                page.Padding = new Thickness (page.Padding.Left, 20, page.Padding.Right,page.Padding.Bottom);
            }
        }
    }
}
