/*
 * Starts and stops named, looping scale animations on a view element. Bounce starts a pulse under
 * a handle only if nothing runs under it, and Stop aborts it by that same handle. Both return
 * whether they changed anything.
 */
using System;
using Xamarin.Forms;

namespace Galteren.Utility
{
    static class Animate
    {
        internal static bool Bounce(VisualElement element, string handle)
        {
            AppDebug.Assert(!String.IsNullOrEmpty(handle), "Argument handle must be valid to remove animation.");

            if (!element.AnimationIsRunning(handle))
            {
                // Runs every 16 ms over a 2000 ms cycle and repeats while the repeat callback
                // returns true, so the pulse ends by itself once the element is hidden.
                element.Animate(
                    handle,
                    SmoothScaling(1, 0.05, element),
                    16,
                    2000,
                    null,
                    null,
                    () => element.IsVisible
                );
                return true;
            }
            return false;
        }
        internal static bool Stop(VisualElement element, string handle)
        {
            AppDebug.Assert(!String.IsNullOrEmpty(handle), "Argument handle must be valid to remove animation.");

            if (element.AnimationIsRunning(handle))
            {
                element.AbortAnimation(handle);
                return true;
            }
            return false;
        }

        private static Animation SmoothScaling(double middle, double amplitude, VisualElement element)
        {
            // The animated value d runs from 0 to 2×amplitude, and the scale is middle + |d −
            // amplitude|. With 1 and 0.05, d goes from 0 to 0.1, so the scale goes 1.05 → 1.00 at
            // d = 0.05 → 1.05.
            return new Animation(d => element.Scale = middle + Math.Abs(d - amplitude), 0, amplitude * 2, Easing.SinInOut);
        }
    }
}
