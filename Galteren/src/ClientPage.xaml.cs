/*
 * Shows a screen for one visit, creating a ClientViewModel from this page and the visit, binding
 * the page to it and sending back-button presses to it.
 */
using Galteren.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Galteren.DataEntities;

namespace Galteren
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClientPage : InactivitySensitiveContentPage
    {
        private ClientViewModel viewModel;

        public ClientPage(Visit v)
        {
            InitializeComponent();
            viewModel = new ClientViewModel(this,v);
            this.BindingContext= viewModel;
        }

        protected override bool OnBackButtonPressed()
        {
            viewModel.OnBackButtonPressed();
            // Returning true cancels the platform's default back navigation, so only the view
            // model's handler reacts to the press.
            return true;
        }
          
    }
}
