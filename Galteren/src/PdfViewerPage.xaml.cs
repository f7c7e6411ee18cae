/*
 * Shows a PDF passed in as bytes through a view model that gets the page and the bytes, serves as
 * binding source and handles back presses.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Galteren.ViewModel;

namespace Galteren
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PdfViewerPage : InactivitySensitiveContentPage
    {
        PdfViewerViewModel viewModel;
        
        public PdfViewerPage(byte[] byteArr)
        {
            InitializeComponent();
            viewModel = new PdfViewerViewModel(this, byteArr);
            BindingContext = viewModel;
            this.pdfViewerControl.IsToolbarVisible = false;
        }

        protected override bool OnBackButtonPressed()
        {
            viewModel.OnBackButtonPressed();
            // Returning true cancels the default back navigation, so any leaving of the page is up
            // to the view model.
            return true;
        }
    }
}
