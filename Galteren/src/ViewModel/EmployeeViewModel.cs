/*
 * Backs the employee page with commands for the face sheet, dispatch schedule and payroll PDF
 * reports, help, and messages. Each report command sends the current user's connection details to
 * the server with an empty key, in contrast to the visit-based key on the client page. It shows a
 * progress dialogue, sets ErrorText on failure and pushes a PdfViewerPage only when a non-empty
 * stream arrives. ErrorText is cleared at the start of every action. The report commands are
 * enabled only while UpEnough is true.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

using Galteren.DataEntities;
using Galteren.Model;
using Galteren.Model.DataEntities;
using Galteren.Utility;
using Galteren.PelneLio;
using Galteren.DependencyFacades;

using Microsoft.AppCenter.Analytics;

namespace Galteren.ViewModel
{
    public class EmployeeViewModel : ViewModelBase<EmployeePage>
    {
        private string _ErrorText = "";

        /// <summary>
        /// UpEnough is fixed at construction. Any message the device check writes through the ref
        /// goes into the backing field directly, without raising a property change.
        /// </summary>
        public EmployeeViewModel(EmployeePage page)
        {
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
            await NavigationHelper.Push(new HelpPage(HelpStrings.EmployeeHelp, "EmployeeHelp", "Help"));
        }

        public async void OnBackButtonPressed()
        {
            await NavigationHelper.Pop();
        }
        public ICommand ShowEmployeeFaceSheetCommand
        {
            get
            {
                return new ExclusiveCommand(OnEmployeeFaceSheetClicked, () => { return UpEnough; });
            }
        }

        /// <summary>
        /// The key argument is an empty string, so no visit or client identifies the request.
        /// </summary>
        private async Task OnEmployeeFaceSheetClicked()
        {
            ErrorText = "";
            ProgressDialogue.Show("Retrieving Employee Face Sheet", "Please Wait...");
            GalterenFormResponse rsp = null;
            try
            {
                var curUser = GalterenApplication.GlobalModel.User;
                rsp = await Network.GetMobileForm(curUser.Ip, curUser.Port, curUser.Username, curUser.Password, "ReportForms.FaceSheet", "DrawBinary", "");
            }
            catch (Exception e)
            {
                ErrorText = "Problem retrieving Employee Face sheet; try again later.";
                AppDebug.LogException(e);
            }
            finally
            {
                ProgressDialogue.Dismiss();
            }

            // Both an empty ErrorText and a stream with data are needed to show the viewer. The
            // analytics event is sent whether or not the report opened.
            if (ErrorText.Equals("") && rsp != null && !rsp.ReportStream.Length.Equals(0))
                await NavigationHelper.Push(new PdfViewerPage(rsp.ReportStream));
            Analytics.TrackEvent("Employee FaceSheet");
        }

        public ICommand ShowEmployeeDispatchCommand
        {
            get
            {
                return new ExclusiveCommand(OnEmployeeDispatchClicked, () => { return UpEnough; });
            }
        }

        /// <summary>
        /// Dispatch and payroll both call GetMobileReport with "InjectReportPropertiesMoreOffcodes"
        /// and differ only in the report name and messages.
        /// </summary>
        private async Task OnEmployeeDispatchClicked()
        {
            ErrorText = "";
            ProgressDialogue.Show("Retrieving Employee Schedule", "Please Wait...");
            GalterenReportResponse rsp = null;
            try
            {
                var curUser = GalterenApplication.GlobalModel.User;
                rsp = await Network.GetMobileReport(curUser.Ip, curUser.Port, curUser.Username, curUser.Password, "Reports.RptEmployeeDispatchViewModel", 
                    "InjectReportPropertiesMoreOffcodes", "");
            }
            catch (Exception e)
            {
                // "Report not Created" is turned into a no-data message and is not logged. Any
                // other failure is logged.
                if (e.Message.Equals("Report not Created"))
                    ErrorText = "No Data found that meets Employee Dispatch Report Criteria";
                else
                {
                    ErrorText = "Problem retrieving Employee Dispatch Report; try again later.";
                    AppDebug.LogException(e);
                }
            }
            finally
            {
                ProgressDialogue.Dismiss();
            }

            if (ErrorText.Equals("") && rsp != null && !rsp.ReportStream.Length.Equals(0))
                await NavigationHelper.Push(new PdfViewerPage(rsp.ReportStream));
            Analytics.TrackEvent("Employee Schedule");
        }

        public ICommand ShowEmployeePayrollCommand
        {
            get
            {
                return new ExclusiveCommand(OnEmployeePayrollClicked, () => { return UpEnough; });
            }
        }

        /// <summary>
        /// Follows the same error mapping and show-if-non-empty rule as the dispatch report.
        /// </summary>
        private async Task OnEmployeePayrollClicked()
        {
            ErrorText = "";
            ProgressDialogue.Show("Retrieving Employee Payroll", "Please Wait...");
            GalterenReportResponse rsp = null;
            try
            {
                var curUser = GalterenApplication.GlobalModel.User;
                rsp = await Network.GetMobileReport(curUser.Ip, curUser.Port, curUser.Username, curUser.Password, "Reports.RptPayrollViewModel",
                    "InjectReportPropertiesMoreOffcodes", "");
            }
            catch (Exception e)
            {
                if (e.Message.Equals("Report not Created"))
                    ErrorText = "No Data found that meets Employee Payroll Report Criteria";
                else
                {
                    ErrorText = "Problem retrieving Employee Payroll Report; try again later.";
                    AppDebug.LogException(e);
                }
            }
            finally
            {
                ProgressDialogue.Dismiss();
            }

            if (ErrorText.Equals("") && rsp != null && !rsp.ReportStream.Length.Equals(0))
                await NavigationHelper.Push(new PdfViewerPage(rsp.ReportStream));
            Analytics.TrackEvent("Employee Payroll");
        }

        public ICommand ShowMessagesCommand
        {
            get
            {
                return new ExclusiveCommand(OnShowMessagesClicked, () => { return CanShowMessages; });
            }
        }

        public bool CanShowMessages
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gives back an empty list on failure or when the server lists no users. A failure also
        /// shows a toast and puts the exception message in ErrorText.
        /// </summary>
        private async Task<List<NameDto>> RetrievingRecipients()
        {
            ProgressDialogue.Show("Retrieving message recipients", "Please wait...");
            List<NameDto> recipients = new List<NameDto>();
            try
            {
                var curUser = GalterenApplication.GlobalModel.User;
                GALTERENMessageRecipientListResponse resp = await Network.GetMsgRecipients(curUser.Ip, curUser.Port, curUser.Username, curUser.Password);

                // When users exist, a blank NameDto is added at index 0 of the response's list
                // before it is copied; for example, two users give three entries.
                if(!resp.UserList.Count.Equals(0))
                {
                    resp.UserList.Insert(0, new NameDto("", ""));
                    recipients = new List<NameDto>(resp.UserList);
                }
            }
            catch(Exception e)
            {
                Toast.Show("No internet connection", "Please try again later.");
                AppDebug.LogException(e);
                ErrorText = e.Message;
            }
            finally
            {
                // The finally block removes the dialogue on every path, including one that throws
                // after the catch.
                ProgressDialogue.Dismiss();
            }
            return recipients;
        }

        /// <summary>
        /// The messages page is pushed with whatever list comes back, even an empty one after a
        /// failure.
        /// </summary>
        private async Task OnShowMessagesClicked()
        {
            ErrorText = "";
            await NavigationHelper.Push(new RsMessagesPage( await RetrievingRecipients()));
        }
        #endregion
    }
}
