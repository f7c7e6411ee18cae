/*
 * Shows a schedule's incomplete visits, refreshes them from the server and resumes an unfinished
 * visit. On each appearance, when the network seems available, the schedule is refreshed only if
 * completed visits exist. Failed cancels are then sent again. The list is then rebuilt. If an
 * incomplete visit is stored, it is put back into the scheduled or unscheduled list and its
 * VisitPage opens. Other commands refresh on demand or navigate to search, employee, help and face
 * sheet pages.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Galteren.DataEntities;
using Galteren.DependencyFacades;
using Galteren.PelneLio;
using Galteren.Utility;
using Xamarin.Essentials;

namespace Galteren.ViewModel
{
    public class ScheduleViewModel : ViewModelBase<SchedulePage>
    {
        protected ScheduleDecorator Schedule { get; set; }
        #region Properties

        bool infoVis;
        public bool InfoVis
        {
            get => infoVis;
            set
            {
                infoVis = value;
                OnPropertyChanged(nameof(InfoVis));
            }
        }

        string infoText = "";

        public string InfoText
        {
            get => infoText;
            set
            {
                infoText = value;
                OnPropertyChanged(nameof(InfoText));
                // InfoVis follows the text, so an empty string hides the info area.
                InfoVis = !infoText.Equals("");
            }
        }

        bool noVisits;

        public bool NoVisits
        {
            get => noVisits;
            set     
            {
                if (noVisits == value) return;
                noVisits = value;
                OnPropertyChanged(nameof(NoVisits));
            }
        }

        ObservableRangeCollection<Visit> visits = new ObservableRangeCollection<Visit>();

        public ObservableRangeCollection<Visit> Visits => visits;

        #endregion

        #region Ctor

        public ScheduleViewModel(SchedulePage page, ScheduleDecorator s, string infoText)
        {
            ViewPage = page;
            Schedule = s;
            InfoText = infoText;
        }

        #endregion

        void UpdateVisits()
        {
            // With no schedule the list keeps its current contents.
            if (Schedule == null) return;
            // Reset swaps the contents of the same collection, so the bound list view keeps its
            // reference.
            visits.Reset(Schedule.IncompleteVisits());
            NoVisits = Visits.Count == 0;
        }

        #region OnAppearing
        //OnAppearing
        /// <summary>
        /// Refreshes the schedule, if we are online
        /// </summary>
        public async void OnAppearing()
        {
            if (NetworkValidation.NetworkSeemsAvailable()) {
                // The server refresh is skipped when no visits are completed.
                if (GalterenApplication.GlobalModel.GetCompletedVisits().Count > 0) {

                    var user = GalterenApplication.GlobalModel.User;
                    try {
                        await Network.RefreshSchedule(
                            user.Ip,
                            user.Port,
                            user.Username,
                            user.Password);
                    }
                    catch (Exception ex) {
                        // A refresh failure is only logged, so failed cancels are still sent and
                        // the local list still shown.
                        AppDebug.LogException(ex);
                    }
                }
                await GalterenApplication.SendFailedCancels();
            }
            UpdateVisits();
            // AddressIncompleteVisit is async void and not awaited; it runs after the list has
            // been rebuilt from the schedule.
            AddressIncompleteVisit();
        }

        private async void AddressIncompleteVisit()
        {
            if (GalterenApplication.GlobalModel.HasIncompleteVisit())
            {
                var v = GalterenApplication.GlobalModel.IncompleteVisit;
                // The stored visit is added to the global Scheduled or Unscheduled list according
                // to ScheduleDecorator.IsScheduled before its page opens.
                if (ScheduleDecorator.IsScheduled(v))
                    GalterenApplication.GlobalModel.Scheduled.Visits.Add(v);
                else
                    GalterenApplication.GlobalModel.Unscheduled.Visits.Add(v);

                await NavigationHelper.Push(new VisitPage(v));
            }
        }

        #endregion

        #region Commands

        public ICommand RefreshCommand => new ExclusiveCommand(OnRefreshClicked);

        private async Task OnRefreshClicked()
        {
            ProgressDialogue.Show("Refreshing Visits...", "Please wait...");
            var user = GalterenApplication.GlobalModel.User;
            try
            {
                await Network.RefreshSchedule
                    (user.Ip, user.Port, user.Username, user.Password);
            }
            catch (Exception ex)
            {
                AppDebug.LogException(ex);
                // Unlike OnAppearing, a manual refresh shows the error text to the user.
                await DependencyFacades.Alert.NotifyDismissible("ERROR", ex.Message, "OK");
            }
            // The list is rebuilt from local data even after a failed refresh.
            UpdateVisits();
            ProgressDialogue.Dismiss();
        }

        public ICommand HelpCommand => new ExclusiveCommand(OnHelpClicked);

        private async Task OnHelpClicked()
        {
            // The help text comes from the schedule, so scheduled and unscheduled views can show
            // different help.
            await NavigationHelper.Push(new HelpPage(Schedule.GetHelpString(), "Schedule.GetHelpString", "Help"));
        }

        public ICommand SearchCommand => new ExclusiveCommand(OnSearchClicked);
        private async Task OnSearchClicked()
        {
            await NavigationHelper.Push(new SearchPage());
        }

        public ICommand VisitTappedCommand => new ExclusiveCommand(param => OnVisitTapped((Visit)param));

        private async Task OnVisitTapped(Visit visit)
        {
            await NavigationHelper.Push(new VisitPage(visit));
        }

        public ICommand ShowEmployeeCommand => new ExclusiveCommand(OnEmployeeClicked);
        private async Task OnEmployeeClicked()
        {
            await NavigationHelper.Push(new EmployeePage());
        }

        #endregion

        #region Show Employee Facesheet

        public ICommand ShowEmployeeFaceSheetCommand => new ExclusiveCommand(OnEmployeeFaceSheetClicked);
        private async Task OnEmployeeFaceSheetClicked()
        {
            ProgressDialogue.Show("Retrieving Employee Face Sheet", "Please Wait...");
            GalterenFormResponse response = null;
            try
            {
                var user = GalterenApplication.GlobalModel.User;

                // The dialog is dismissed in finally, but the exception still propagates, so a
                // failed request never reaches the PDF page.
                response = await Network.GetMobileForm(user.Ip, user.Port, user.Username, user.Password, "ReportForms.FaceSheet", "DrawBinary", "");
            }
            finally
            {
                ProgressDialogue.Dismiss();
            }
            // The report stream from the response is shown in the PDF viewer.
            await NavigationHelper.Push(new PdfViewerPage(response.ReportStream));
        }
        #endregion

    }
}
