/*
 * Shows a landscape-locked signature page for a visit, bound to a view model built from that
 * visit. Each time the page appears, it loads saved points from the visit and hooks the pad's size
 * changes. Each time it disappears, it saves the points back to the visit and unhooks. Hardware
 * back presses go to the view model.
 */
using Galteren.DependencyFacades;
using Galteren.Utility.CustomControls;
using Galteren.ViewModel;
using System;
using Xamarin.Forms;

namespace Galteren
{
    public partial class SignaturePage : InactivitySensitiveContentPage
    {
        private SignatureViewModel viewModel;

        public CustomSignaturePadView Signature
        {
            get => this.signature; 
            set => this.signature = value;
        }

        private bool firstTime = true;

        public SignaturePage(Galteren.DataEntities.Visit v)
        {
            InactivitySensitiveContentPage.FixOrientation(Orientation.Landscape);

            InitializeComponent();

            ToolbarBackButton.OverrideOnBack(this, "Save and Exit", true);
            // The view model gets the page itself as well as the visit.
            viewModel = new SignatureViewModel(this, v);
            BindingContext = viewModel;

            if (GalterenApplication.Device.IsIos())
            {
                ChkService.Margin = new Thickness( 2, 5);
                ChkTime.Margin = new Thickness(2, 5, 0 ,5);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            viewModel.LoadPointsFromVisit();

            if (firstTime)
            {
                // If the claim data required fields dialog is the first dialog to be shown, it could cause this page to not re-orient to landscape,
                // so we check for that here (but not on repeat appearances as the orinetation may have been manually changed by the user).
                firstTime = false;
            }
            else
            {
                // Landscape is forced again only on later appearances; the constructor has already
                // forced it for the first one.
                InactivitySensitiveContentPage.FixOrientation(Orientation.Landscape);
            }

            // This is paired with the removal in OnDisappearing, so only one handler is attached
            // while the page is shown; without the removal, each return to the page would add
            // another.
            signature.SizeChanged += OnSignatureAppear;

            viewModel.OnAppearing();
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();

            // Because the method is async void, the caller does not wait for the save, and the
            // handler is removed only after the save finishes.
            await viewModel.SavePointsToVisit();

            signature.SizeChanged -= OnSignatureAppear;
        }


        protected override bool OnBackButtonPressed()
        {

            base.OnBackButtonPressed();

            viewModel.OnBackButtonPressed();
            // Returning true marks the press as handled, so the platform does not pop the page
            // itself.
            return true;
        }
        private void OnSignatureAppear(object sender, EventArgs e)
        {
            // Both casts throw InvalidCastException if the sender is not the pad or if Content is
            // not a StackLayout.
            CustomSignaturePadView sigView = (CustomSignaturePadView)sender;
            StackLayout view = (StackLayout)Content;

            // The pad's height is matched to the full height of the page content each time the
            // pad's size changes.
            sigView.HeightRequest = view.Height;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            if(GalterenApplication.Device.IsIos())
            {
                // On iOS, landscape is forced again on every size allocation.
                InactivitySensitiveContentPage.FixOrientation(Orientation.Landscape);
            }
            base.OnSizeAllocated(width, height);
        }
    }
}
