/*
 * Backs a vitals entry page: the Visit constructor builds a VitalsViewModel and binds to it, and
 * the back press and each field's Unfocused event are forwarded to it. The parameterless
 * constructor creates no view model.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Galteren.DataEntities;
using Galteren.ViewModel;
using Galteren.DependencyFacades;

namespace Galteren
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VitalsPage : InactivitySensitiveContentPage
    {
        private VitalsViewModel viewModel = null;

        public VitalsPage()
        {
            InitializeComponent();

            // Skipped in the XAML design-time previewer.
            if (!DesignMode.IsDesignModeEnabled)
            {
                ToolbarBackButton.OverrideOnBack(this, null, false);
            }
        }

        public VitalsPage(Visit v)
        {
            InitializeComponent();

            ToolbarBackButton.OverrideOnBack(this, "Save and Exit", true);

            // One instance serves as binding context and as target of the forwarded handlers.
            BindingContext = viewModel = new VitalsViewModel(this, v);
        }

        protected override bool OnBackButtonPressed()
        {
            viewModel.OnBackButtonPressed();
            // Returning true tells Xamarin.Forms the back press is handled, so the page is not
            // popped automatically.
            return true;
        }

        public void TempDegreesUnfocused(object sender, EventArgs e)
        {
            // These handlers pass the original sender and args through unchanged.
            viewModel.TempDegreesUnfocused(sender, e);
        }

        public void PulseRateUnfocused(object sender, EventArgs e)
        {
            viewModel.PulseRateUnfocused(sender, e);
        }

        public void RespirationRateUnfocused(object sender, EventArgs e)
        {
            viewModel.RespirationRateUnfocused(sender, e);
        }

        public void BloodPressureSystolicUnfocused(object sender, EventArgs e)
        {
            viewModel.BloodPressureSystolicUnfocused(sender, e);
        }

        public void BloodPressureDiastolicUnfocused(object sender, EventArgs e)
        {
            viewModel.BloodPressureDiastolicUnfocused(sender, e);
        }

        public void WeightPoundsUnfocused(object sender, EventArgs e)
        {
            viewModel.WeightPoundsUnfocused(sender, e);
        }
    }
}
