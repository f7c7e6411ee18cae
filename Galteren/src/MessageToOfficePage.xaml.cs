/*
 * Builds the page around one view model made from the message and recipients, logs an analytics
 * event, and forwards appearing, disappearing and back-button events to that view model.
 */
using Galteren.Model.DataEntities;
using Galteren.PelneLio;
using Galteren.Toolkit;
using Galteren.ViewModel;
using Microsoft.AppCenter.Analytics;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galteren
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageToOfficePage : InactivitySensitiveContentPage
    {
        private MessageToOfficeViewModel viewModel;

        public MessageToOfficePage(GalterenMessageBoxDto message, List<NameDto> recipients)
        {
            InitializeComponent();
            // One instance serves both as the binding context and as the field the overrides below
            // call.
            BindingContext = viewModel = new MessageToOfficeViewModel(this, message, recipients);
            Analytics.TrackEvent("RsMessage to Office");
        }

        protected override bool OnBackButtonPressed()
        {
            viewModel.OnBackButtonPressed();
            // Returning true marks the back press as handled, so the default navigation does not
            // run.
            return true;
        }

        protected override void OnAppearing()
        {
            viewModel.OnAppearing();
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            viewModel.OnDisappearing();
            base.OnDisappearing();
        }
    }
}
