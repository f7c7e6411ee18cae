/*
 * A Button that keeps a selected flag and reports each assignment to it through the bindable
 * SelectChanged callback, passing the new value along with the button's CommandParameter. On its
 * first size allocation outside the designer, it hands itself once to
 * PlatformScaling.AdjustButtonSize.
 */
using Galteren.DependencyFacades;
using Xamarin.Forms;

namespace Galteren {
    public class CustomCheckbox : Button {
        public class SelectChangedObject {
            public bool Selected;
            public object? CommandParameter;
            public SelectChangedObject(bool selected, object? commandParameter) {
                Selected = selected;
                CommandParameter = commandParameter;
            }
        }
        public static readonly BindableProperty SelectChangedProperty = BindableProperty.Create("SelectChanged",
            typeof(System.Action<SelectChangedObject>),
            typeof(CustomCheckbox),
            defaultBindingMode: BindingMode.OneWay);

        public System.Action<SelectChangedObject>? SelectChanged {
            get { return (System.Action<SelectChangedObject>?)GetValue(SelectChangedProperty); }
            set { SetValue(SelectChangedProperty, value); }
        }
        private bool isSelected;
        public bool IsSelected {
            get { return isSelected; }
            // Every assignment invokes SelectChanged, even when the value does not change. Nothing
            // happens if no callback is bound.
            set { isSelected = value; SelectChanged?.Invoke(new SelectChangedObject(value, CommandParameter)); }
        }

        public CustomCheckbox() {
        }

        protected override void OnParentSet() => base.OnParentSet();

        private bool firstRender = true;

        protected override void OnSizeAllocated(double width, double height) {
            // The flag makes the size adjustment run only on the first layout pass, not on each
            // later resize.
            if (firstRender) {
                if (!DesignMode.IsDesignModeEnabled) PlatformScaling.AdjustButtonSize(this);
                firstRender = false;
            }
            base.OnSizeAllocated(width, height);
        }
    }
}
