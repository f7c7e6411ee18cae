/*
 * Shows the messages fetched from the server for the signed-in user and opens pages to read a
 * message or write a new one to the office. Messages load on the first appearance and again on
 * each refresh. Each message is marked already opened when its Opened data contains the user's
 * Name. The recipient list given to the constructor is passed on to every MessageToOfficePage that
 * is opened.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Galteren.DependencyFacades;
using Galteren.Model;
using Galteren.Model.DataEntities;
using Galteren.PelneLio;
using Galteren.Utility;
using Syncfusion.ListView.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Galteren.ViewModel
{
    public class RsMessagesViewModel : ViewModelBase<RsMessagesPage>
    {
        #region Properties

        public List<NameDto> NamesSource { get; private set; }

        bool noMessages;
        public bool NoMessages
        {
            get => noMessages;
            set
            {
                if (noMessages == value) return;
                noMessages = value;
                OnPropertyChanged(nameof(NoMessages));
            }
        }

        List<GalterenMessageBoxDto> messages;
        public List<GalterenMessageBoxDto> Messages
        {
            get => messages;
            set
            {
                messages = value;
                OnPropertyChanged(nameof(Messages));
                // NoMessages is derived on every assignment, so the empty-state view needs no
                // separate update.
                NoMessages = Messages.Count == 0;
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Cleared only after the first fetch finishes. Fetch errors are caught inside
        /// RetrievingMessages, so a failed fetch also clears it and later appearances do not retry
        /// on their own.
        /// </summary>
        bool firstTime = true;

        public RsMessagesViewModel(RsMessagesPage page, List<NameDto> recipients)
        {
            ViewPage = page;
            NamesSource = recipients;
        }

        #endregion

        #region OnAppearing
        //OnAppearing
        public async void OnAppearing()
        {
            if (firstTime)
            {
                await RetrievingMessages();
                firstTime = false;
            }
        }
        #endregion

        #region Commands

        public ICommand RefreshCommand => new ExclusiveCommand(OnRefreshClicked);

        private async Task OnRefreshClicked()
        {
            await RetrievingMessages();
        }

        //This method is called from the refresh command, and from OnAppearing, if so that the first time the UI is presented
        //we retrieve the rs messages.
        private async Task RetrievingMessages()
        {
            ProgressDialogue.Show("Retrieving messages", "Please wait...");
            try
            {
                var user = GalterenApplication.GlobalModel.User;

                var response = await Network.GetRsMessages(user.Ip, user.Port, user.Username, user.Password);
                foreach (var m in response.Messages)
                {
                    // Computed locally from the server data on each fetch, so a flag set by
                    // tapping is recomputed at the next refresh.
                    m.AlreadyOpened = m.Opened.Contains(GalterenApplication.GlobalModel.User.Name);
                }

                Messages = response.Messages;
            }
            catch (Exception ex)
            {
                // Any failure, not only a network one, shows the same toast, and the previous
                // Messages stay in place.
                Toast.Show("No internet connection", "Please try again later.");
                AppDebug.LogException(ex);
            }
            // Runs after both success and the caught failure, because the catch does not rethrow.
            ProgressDialogue.Dismiss();
        }

        public ICommand HelpCommand => new ExclusiveCommand(OnHelpClicked);

        private async Task OnHelpClicked()
        {
            await NavigationHelper.Push(new HelpPage(
                HelpStrings.RsMessagesHelp, "RsMessagesHelp", "Help"));
        }

        public ICommand MessageTappedCommand => new ExclusiveCommand(param => OnMessageTapped((GalterenMessageBoxDto)param));
        private async Task OnMessageTapped(GalterenMessageBoxDto message)
        {
            // Set before navigation so the list shows the message as read on return.
            message.AlreadyOpened = true;
            await NavigationHelper.Push(new MessageToOfficePage(message, NamesSource));
        }

        #endregion

        #region MessageToOfficeCommand

        public ICommand ShowMessageToOfficeCommand => new ExclusiveCommand(OnMessageToOfficeClicked, () => CanMessageToOffice);
        public bool CanMessageToOffice => true;

        private async Task OnMessageToOfficeClicked()
        {
            // A null message opens the page for a new message rather than a reply.
            await NavigationHelper.Push(new MessageToOfficePage(null, NamesSource));
        }

        #endregion
    }
}
