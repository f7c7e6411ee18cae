/*
 * Searches for patients by last name on the server and opens an unscheduled-visits page with the
 * results. The name is trimmed and checked before any request. Any failure, including one during
 * navigation, shows its message in the error label rather than a dialog.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Galteren.DataEntities;
using Galteren.DependencyFacades;
using Galteren.Model;
using Galteren.PelneLio;
using Galteren.Utility;
using Xamarin.Forms;

namespace Galteren.ViewModel
{
    public class SearchViewModel : ViewModelBase<SearchPage>
    {
        #region Properties

        bool errorVis;
        public bool ErrorVis
        {
            get => errorVis;
            set
            {
                errorVis = value;
                OnPropertyChanged(nameof(ErrorVis));
            }
        }

        string errorText = "";

        public string ErrorText
        {
            get => errorText;
            set
            {
                errorText = value;
                OnPropertyChanged(nameof(ErrorText));
                // ErrorVis follows the text, so assigning an empty string hides the error label.
                ErrorVis = !errorText.Equals("");
            }
        }

        string lastNameString;

        public string LastName
        {
            get => lastNameString;
            set
            {
                lastNameString = value;
                OnPropertyChanged(nameof(LastName));
            }
        }

        #endregion

        #region Ctor

        public SearchViewModel(SearchPage page)
        {
            ViewPage = page;
        }
        #endregion


        #region Button commands

        private async Task OnHelpClicked()
        {
            await NavigationHelper.Push(new HelpPage(
                HelpStrings.SearchHelp, "SearchHelp", "Help"));
        }

        private async Task OnGetPatientClicked()
        {
            // Clears any error from the previous attempt before validating again.
            ErrorText = string.Empty;
            // A null entry becomes empty, and the trimmed text is written back to the entry. For
            // example, "  Smith " is searched as "Smith", while "   " becomes "" and stops at the
            // blank-name error without a request.
            LastName = (LastName ?? string.Empty).Trim();
            if (string.IsNullOrEmpty(LastName))
            {
               ErrorText = "Name cannot be blank";
               return;
            }
            ProgressDialogue.Show("Searching for: " + LastName, "Please wait...");
            try
            {
                var user = GalterenApplication.GlobalModel.User;

                var response = await Network.SearchPatient(
                    user.Ip, user.Port, user.Username, user.Password, LastName);
                // The push sits inside the try, so a navigation failure is also reported in
                // ErrorText.
                await NavigationHelper.Push(new UnScheduledPage
                    (GalterenApplication.GlobalModel.Unscheduled, response.Information));

            }
            catch (Exception ex)
            {
                AppDebug.LogException(ex);
                ErrorText = ex.Message;
            }
            // Dismissed after both success and the caught failure.
            ProgressDialogue.Dismiss();
        }

        public ICommand GetPatientCommand => new ExclusiveCommand(OnGetPatientClicked);

        public ICommand HelpCommand => new ExclusiveCommand(OnHelpClicked);

        #endregion

    }
}
