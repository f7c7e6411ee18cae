/*
 * Wraps the main page's navigation stack: pushing, popping, peeking at the top page, and popping
 * back to a page of a given type. Callers that hold event subscriptions pass themselves as
 * IEventSubscription, so they unsubscribe before their page leaves the stack. Page types are
 * matched exactly with GetType, so a subclass of a destination type does not stop a pop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Galteren.DependencyFacades
{
    /*
     * Anything requiring a "Navigation Page" needs to know what kind of page object it is standing on, generically.
    */
    internal static class NavigationHelper
    {
        public static async Task PopFromTo (IEventSubscription ies, params Type[] destinationPages)
        {
            await PopFromTo(ies, new List<Type>(destinationPages));
        }

        public static async Task PopFromTo (IEventSubscription ies, ICollection<Type> destinationPages)
        {
            INavigation nav = Application.Current.MainPage.Navigation;
            IReadOnlyList<Page> navStack = nav.NavigationStack;

            // The caller stays subscribed only when its own type is one of the destinations,
            // because such a page is not popped.
            if (!destinationPages.Contains(ies.GetType()))
            {
                ies.UnsubscribeFromEvents();
            }

            try
            {
                // Pops from the top down until a page whose type is a destination sits on top. For
                // example, [Home, List, Detail] with destination Home pops Detail, then List, and
                // stops. Any exception during popping is swallowed and ends the loop.
                for (int i = navStack.Count - 1; i >= 0; i--)
                {
                    if (navStack.Count < 1 || destinationPages.Contains(navStack[i].GetType()))
                    {
                        break;
                    }

                    await SmoothPop(nav);
                }
            }
            catch { }

        }

        public static async Task Push(Page page)
        {
            await Application.Current.MainPage.Navigation.PushAsync(page);
        }

        public static async Task Pop()
        {
            await Application.Current.MainPage.Navigation.PopAsync();
        }

        /**
        * NOTE: Need to detach events here.
        */
        public static async Task Pop(IEventSubscription ies)
        {
            ies.UnsubscribeFromEvents();
            await Application.Current.MainPage.Navigation.PopAsync();
        }

        /*
         * Pops without animation on iOS.
        */
        private static async Task SmoothPop (INavigation navigation)
        {
            // On iOS each pop is unanimated; other platforms use the default animated pop.
            if (GalterenApplication.Device.IsIos())
            {
                await navigation.PopAsync(false);
            }
            else
            {
                await navigation.PopAsync();
            }
        }

        private static Page Find(Type destinationPage)
        {
            // Scans from the root upward and returns the first page of exactly that type, or null
            // when there is none.
            foreach (var page in Application.Current.MainPage.Navigation.NavigationStack)
            {
                if (page.GetType() == destinationPage)
                {
                    return page;
                }
            }

            return null;
        }

        public static Page Peek()
        {
            INavigation navigation = Application.Current.MainPage.Navigation;
            IReadOnlyList<Page> navStack = navigation.NavigationStack;
            // The last entry of NavigationStack is the visible page; an empty stack gives null.
            if (navStack.Count > 0) { return navStack[navStack.Count - 1]; }
            return null;
        }
    }
}
