using System.Collections.Generic;
using Xamarin.Forms;

namespace Galteren.Utility
{
    internal static class ViewHelpers
    {
        /// <summary>
        /// Every descendant View of the element, at any depth (the element itself not included).
        /// </summary>
        public static IEnumerable<View> GetAllViews(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                if (child is View view)
                    yield return view;

                foreach (var descendant in GetAllViews(child))
                    yield return descendant;
            }
        }

        /// <summary>
        /// Turns spell check and text prediction off.
        /// </summary>
        public static void DisableSuggestions(params Entry[] entries)
        {
            foreach (var entry in entries)
            {
                entry.IsSpellCheckEnabled = false;
                entry.IsTextPredictionEnabled = false;
            }
        }
    }
}
