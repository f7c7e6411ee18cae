/*
 * Page for taking a photo during a visit, locked to portrait, whose bindings and back-button
 * handling are delegated to a view model built from the page and the visit.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Galteren.DependencyFacades;
using Galteren.ViewModel;

namespace Galteren
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TakePhotoPage : InactivitySensitiveContentPage
    {
        private TakePhotoViewModel viewModel;

        private Galteren.DataEntities.Visit currentVisit;

        public TakePhotoPage(Galteren.DataEntities.Visit v)
        {
            FixOrientation(Orientation.Portrait);
            this.InitializeComponent();
            ToolbarBackButton.OverrideOnBack(this, "Exit", true);

            // The view model gets this page and the visit, then becomes the binding source.
            viewModel = new TakePhotoViewModel(this, v);
            currentVisit = v;
            BindingContext = viewModel;
        }
        /// <summary>
        /// Logic around on page appearing
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Portrait is reapplied on every appearance, not only at construction.
            FixOrientation(Orientation.Portrait);
        }

        /// <summary>
        /// Logic around back button pressed
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            viewModel.OnBackButtonPressed();
            // Returning true marks the back press as handled, so Xamarin.Forms does not pop the
            // page itself.
            return true;
        }
    }
}
