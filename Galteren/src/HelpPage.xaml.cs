/*
 * Shows a help screen held in portrait. The constructor fills the header and body, reports which
 * help topic was opened to App Center analytics, and adds network help text when the network looks
 * unavailable or the topic is login help. Portrait is enforced again each time the page appears.
 */
using System;
using System.Collections.Generic;
using Galteren.DependencyFacades;
using Galteren.Model;
using Galteren.Utility;
using Galteren.ViewModel;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galteren
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpPage : ContentPage
    {
        public HelpPage(string helpText, string helpId, string newTitle = "Help")
        {
            FixOrientation(Orientation.Portrait);

            InitializeComponent();

            Title = newTitle;
            Header.Text = HelpStrings.Header;
            Body.Text = helpText;

            var dict = new Dictionary<string, string> { { helpId, "" } };
            Analytics.TrackEvent(nameof(HelpPage), dict);

            // Exact, case-sensitive match, so only the id "LoginHelp" gets the network text when
            // the network is up.
            if (!NetworkValidation.NetworkSeemsAvailable() || helpId.Equals("LoginHelp"))
                Body.Text += new HelpStrings().NetworkHelp;

            BindingContext = new HelpViewModel(this);
        }
        
        protected override void OnAppearing()
        {
            base.OnAppearing();
            FixOrientation(Orientation.Portrait);
        }

        protected void FixOrientation(Galteren.DependencyFacades.Orientation target)
        {
            // A change is requested only when the current orientation differs from the target.
            if (!Orientatinator.GetOrientation().Equals(target))
                Orientatinator.ChangeOrientation(target);
        }
    }
}
