/*
 * Backs the client page for one visit. The face sheet and schedule commands fetch PDF reports from
 * the server with the current user's connection details and a key built from the visit. Each shows
 * a progress dialogue, reports failures through ErrorText, and opens a PdfViewerPage only for a
 * non-empty stream. Other commands open help, the messages page (after loading recipients) and the
 * photo page. ErrorText is cleared at the start of each action, so it only reflects the latest
 * one.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Galteren.DataEntities;
using Galteren.Model;
using Galteren.Model.DataEntities;
using Galteren.Utility;
using Galteren.PelneLio;
using Galteren.DependencyFacades;

using Microsoft.AppCenter.Analytics;

namespace Galteren.ViewModel
{
    public class ClientViewModel : ViewModelBase<ClientPage>
    {
        private Visit currentVisit;

        private string _ErrorText = "";

        /// <summary>
        /// UpEnough is computed once here. Passing the backing field by ref lets the device check
        /// write a message into ErrorText without going through its setter, so no change
        /// notification is raised.
        /// </summary>
        public ClientViewModel(ClientPage page, Visit v)
        {
            currentVisit = v;
            ViewPage = page;
            UpEnough = GalterenApplication.Device.IsUpEnoughForPdfViewerControl(ref _ErrorText);
        }

        #region Properties

        public bool UpEnough
        {
            get;
            private set;
        }

        public string ErrorText
        {
            get { return _ErrorText; }
            set { if (_ErrorText != value) { _ErrorText = value; OnPropertyChanged(nameof(ErrorText)); } }
        }

        #endregion

        #region Commands

        public ICommand HelpCommand
        {
            get
            {
                return new ExclusiveCommand(OnHelpClicked);
            }
        }

        private async Task OnHelpClicked()
        {
            ErrorText = "";
            await NavigationHelper.Push(new HelpPage(HelpStrings.PatientHelp, "PatientHelp", "Help"));
        }
        public async void OnBackButtonPressed()
        {
            await NavigationHelper.Pop();
        }
        /// <summary>
        /// The face sheet and schedule commands can run only when UpEnough is true. Each read of
        /// these properties builds a new command.
        /// </summary>
        public ICommand ShowClientFaceSheetCommand
        {
            get
            {
                return new ExclusiveCommand(OnClientFaceSheetClicked, () => { return UpEnough; });
            }
        }

        /// <summary>
        /// The report key joins OffCode, ClientNo and AdmitNo with no separator; for example "01",
        /// "123" and "4" give "011234".
        /// </summary>
        private async Task OnClientFaceSheetClicked()
        {
            ErrorText = "";
            ProgressDialogue.Show("Retrieving Client Face Sheet", "Please Wait...");
            GalterenFormResponse rsp = null;
            try
            {
                var curUser = GalterenApplication.GlobalModel.User;
                rsp = await Network.GetMobileForm(curUser.Ip, curUser.Port, curUser.Username, curUser.Password, "ReportForms.FaceSheet", "DrawBinary", currentVisit.OffCode + currentVisit.ClientNo + currentVisit.AdmitNo);
            }
            catch (Exception e)
            {
                ErrorText = "Problem retrieving Client Face sheet; try again later.";
                AppDebug.LogException(e);
            }
            finally
            {
                ProgressDialogue.Dismiss();
            }

            // The viewer opens only when no error was set and the stream has data. The analytics
            // event is tracked either way, including after a failure.
            if (ErrorText.Equals("") && rsp != null && !rsp.ReportStream.Length.Equals(0))
                await NavigationHelper.Push(new PdfViewerPage(rsp.ReportStream));
            Analytics.TrackEvent("Client FaceSheet");
        }

        public ICommand ShowClientDispatchCommand
        {
            get
            {
                return new ExclusiveCommand(OnClientDispatchClicked, () => { return UpEnough; });
            }
        }

        private async Task OnClientDispatchClicked()
        {
            ErrorText = "";
            ProgressDialogue.Show("Retrieving Client Schedule", "Please Wait...");
            GalterenReportResponse rsp = null;
            try
            {
                var curUser = GalterenApplication.GlobalModel.User;
                rsp = await Network.GetMobileReport(curUser.Ip, curUser.Port, curUser.Username, curUser.Password, "Reports.RptClientDispatchViewModel",
                    "InjectReportProperties", currentVisit.OffCode + currentVisit.ClientNo + currentVisit.AdmitNo);
            }
            catch (Exception e)
            {
                // A "Report not Created" message means the server found no matching data. It gets
                // its own wording and is not logged as an exception.
                if (e.Message.Equals("Report not Created"))
                    ErrorText = "No Data found that meets Client Schedule Report Criteria";
                else
                {
                    ErrorText = "Problem retrieving Client Schedule Report; try again later.";
                    AppDebug.LogException(e);
                }
            }
            finally
            {
                ProgressDialogue.Dismiss();
            }

            if (ErrorText.Equals("") && rsp != null && !rsp.ReportStream.Length.Equals(0))
                await NavigationHelper.Push(new PdfViewerPage(rsp.ReportStream));
            Analytics.TrackEvent("Client Schedule");
        }

        /// <summary>
        /// Returns an empty list if the request fails or the server sends no users. Otherwise a
        /// blank NameDto is put first, so three users give four entries. The insert changes the
        /// response's own list before it is copied.
        /// </summary>
        private async Task<List<NameDto>> RetrievingRecipients()
        {
            ProgressDialogue.Show("Retrieving message recipients", "Please wait...");
            List<NameDto> recipients = new List<NameDto>();
            try
            {
                var curUser = GalterenApplication.GlobalModel.User;
                GALTERENMessageRecipientListResponse resp = await Network.GetMsgRecipients(curUser.Ip, curUser.Port, curUser.Username, curUser.Password);

                if (!resp.UserList.Count.Equals(0))
                {
                    resp.UserList.Insert(0, new NameDto("", ""));
                    recipients = new List<NameDto>(resp.UserList);
                }
            }
            catch (Exception e)
            {
                Toast.Show("No internet connection", "Please try again later.");
                AppDebug.LogException(e);
                ErrorText = e.Message;
            }

            // Because the catch handles every exception, this dismissal still runs after a failed
            // request.
            ProgressDialogue.Dismiss();
            return recipients;
        }

        public ICommand ShowMessagesCommand
        {
            get
            {
                return new ExclusiveCommand(OnShowMessagesClicked, () => { return CanShowMessages; });
            }
        }

        /// <summary>
        /// Always true, so the messages command is always enabled.
        /// </summary>
        public bool CanShowMessages
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// ErrorText is cleared first, then may be set to the exception message by
        /// RetrievingRecipients. The messages page is pushed even with an empty list.
        /// </summary>
        private async Task OnShowMessagesClicked()
        {
            ErrorText = "";
            await NavigationHelper.Push(new RsMessagesPage( await RetrievingRecipients()));

        }

        public ICommand TakePhotoCommand
        {
            get
            {
                return new ExclusiveCommand(OnTakePhotoClicked, () => { return CanTakePhoto; });
            }
        }

        public bool CanTakePhoto
        {
            get
            {
                return true;
            }
        }

        private async Task OnTakePhotoClicked()
        {
            ErrorText = "";
            await NavigationHelper.Push(new TakePhotoPage(currentVisit));
        }
        #endregion
    }

}
