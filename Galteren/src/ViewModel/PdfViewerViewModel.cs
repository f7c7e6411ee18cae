/*
 * Wraps a PDF's bytes in a stream for the viewer page to read, and offers help and back
 * navigation.
 */
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Galteren.DependencyFacades;
using Galteren.Model;
using Galteren.Utility;

namespace Galteren.ViewModel
{
    /// <summary>
    /// Feeds a PDF document, given as bytes, to the viewer.
    /// </summary>
    public class PdfViewerViewModel : ViewModelBase<PdfViewerPage>
    {
        public Stream PdfDocumentStream { get; private set; }

        public ICommand HelpCommand => new ExclusiveCommand(OnHelpClicked);

        public PdfViewerViewModel(PdfViewerPage page, byte[] pdf)
        {
            ViewPage = page;
            // MemoryStream uses the given array directly rather than copying it, and a null array
            // throws ArgumentNullException here.
            PdfDocumentStream = new MemoryStream(pdf);
        }

        public async void OnBackButtonPressed()
        {
            await NavigationHelper.Pop();
        }

        private async Task OnHelpClicked()
        {
            await NavigationHelper.Push(new HelpPage(
                HelpStrings.PdfViewerHelp, "PdfViewerHelp", "Help"));
        }
    }
}
