/*
 * A StackLayout that listens to the Clicked event of each CustomCheckbox added as a child. A press
 * selects that box and clears the other checkboxes found by ViewHelpers.GetAllViews, while boxes
 * whose text is "+" follow their own rule. The list of checkboxes is cached and rebuilt after
 * children change.
 */
using System;
using System.Linq;
using Galteren.Utility;
using Xamarin.Forms;

namespace Galteren {
    // Responses layout
    public class CustomRadioGroup : StackLayout {
        private View[]? relevantViews;
        private bool changedChildren = true;

        public CustomRadioGroup() : base() {
        }

        protected override void OnChildAdded(Element child) {
            base.OnChildAdded(child);
            changedChildren = true;
            if (child is CustomCheckbox customCheckbox) {
                customCheckbox.Clicked += OnChildPressed;
            }
        }

        [Obsolete]
        protected override void OnChildRemoved(Element child) {
            base.OnChildRemoved(child);
            changedChildren = true;
            if (child is CustomCheckbox customCheckbox) {
                customCheckbox.Clicked -= OnChildPressed;
            }
        }

        public void OnChildPressed(object sender, EventArgs e) {
            CustomCheckbox child = (CustomCheckbox)sender;
            // A "+" box is always set selected, never toggled, and the method returns before any
            // other box is cleared.
            if (child.Text.Equals("+")) {
                child.IsSelected = true;
                return;
            } else {
                child.IsSelected = !child.IsSelected;
            }
            foreach (var each in GetRelevantViews()) {
                // Set others in this radio group to not be selected
                if (child.IsSelected && each != child)
                    if (each is CustomCheckbox checkBox) {
                        // Reaching a "+" box ends the whole method, so checkboxes after it in the
                        // cached order keep their state.
                        if (checkBox.Text.Equals("+")) { return; }
                        checkBox.IsSelected = false;
                    }
            }
            return;
        }

        private View[] GetRelevantViews() {
            // changedChildren starts true, so the first call builds the array; later calls reuse
            // it until a child is added or removed.
            if (changedChildren) {
                changedChildren = false;
                relevantViews = ViewHelpers.GetAllViews(this).Where(view => { return view is CustomCheckbox; }).ToArray();
            }
            return relevantViews!;
        }

    }
}
