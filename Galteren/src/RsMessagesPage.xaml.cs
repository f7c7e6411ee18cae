/*
 * Xamarin.Forms page that shows messages for a given list of recipients and hands its work to an
 * RsMessagesViewModel built with the page itself and that list. It binds to that view model and
 * logs an analytics event, then forwards appearing and list-item taps to it.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Galteren.Model.DataEntities;
using Galteren.Toolkit;
using Galteren.ViewModel;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galteren
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RsMessagesPage : InactivitySensitiveContentPage
    {
        private RsMessagesViewModel viewModel;

        public RsMessagesPage(List<NameDto> recipients)
        {
            InitComponent();
            // The view model receives this page, which lets it call SetTitle.
            viewModel = new RsMessagesViewModel(this, recipients);
            BindingContext = viewModel;

            // Track Event
            Analytics.TrackEvent("RsMessages");
        }

        /// <summary>
        /// Being virtual, a subclass can override it to replace or skip loading the XAML.
        /// </summary>
        protected virtual void InitComponent()
        {
            this.InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            viewModel.OnAppearing();
        }

        public void OnMessageTapped(object sender, ItemTappedEventArgs e)
        {
            // Taps with no item are dropped, so MessageTappedCommand never receives null.
            if (e.Item == null) return;
            viewModel.MessageTappedCommand.Execute(e.Item);
        }

        public void SetTitle(string newTitle)
        {
            this.Title = newTitle;
        }
    }
}
