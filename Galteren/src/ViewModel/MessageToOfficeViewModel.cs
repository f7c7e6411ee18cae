/*
 * Backs the page for reading, answering or writing office messages. Recipients gather in
 * chosenRecipients: the picker adds them through NamesItem, and for an answer the constructor adds
 * the sender. AddRecipient keeps one entry per UserCode and refreshes the To line. When an
 * existing message appears for a user who has not opened it before, the office is told it was
 * opened. Sending requires a recipient and some text. It posts the message with the original's
 * MessageGuid or Guid.Empty, then shows a toast and leaves the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Galteren.DependencyFacades;
using Galteren.Model;
using Galteren.Model.DataEntities;
using Galteren.PelneLio;
using Galteren.Utility;

namespace Galteren.ViewModel
{
    /// <summary>
    /// Reads and answers an office message, or writes a new one (a null message).
    /// </summary>
    public class MessageToOfficeViewModel : ViewModelBase<MessageToOfficePage>
    {
        private readonly List<NameDto> chosenRecipients = new List<NameDto>();

        /// <summary>
        /// Set only after the office accepts the report, so a failed report is tried again on the
        /// next appearance and a successful one is not repeated.
        /// </summary>
        private bool openedReported;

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
                ErrorVis = !errorText.Equals("");
            }
        }

        /// <summary>
        /// The message being read and answered; null for a new message.
        /// </summary>
        public GalterenMessageBoxDto Message { get; private set; }

        public bool ExistingMessage => Message != null;

        public bool NewMessage => Message == null;

        public List<NameDto> NamesSource { get; private set; }

        NameDto namesItem;

        /// <summary>
        /// Picking a name adds it to the chosen recipients; the first, blank entry chooses nobody.
        /// </summary>
        public NameDto NamesItem
        {
            get => namesItem;
            set
            {
                namesItem = value;
                OnPropertyChanged(nameof(NamesItem));
                // The setter itself adds the recipient, so each pick appears in the To line at
                // once; a null or blank pick only changes the selection.
                if (value != null && !string.IsNullOrWhiteSpace(value.Name))
                    AddRecipient(value);
            }
        }

        /// <summary>
        /// With no recipients this reads "To: "; picking A then B gives "To: A, B", in pick order.
        /// </summary>
        public string Recipients => "To: " + string.Join(", ", chosenRecipients.Select(r => r.Name));

        string subjectText = "";

        public string SubjectText
        {
            get => subjectText;
            set
            {
                subjectText = value;
                OnPropertyChanged(nameof(SubjectText));
            }
        }

        string messageText = "";

        public string MessageText
        {
            get => messageText;
            set
            {
                messageText = value;
                OnPropertyChanged(nameof(MessageText));
            }
        }

        public string SendLabel => Message == null ? "Send" : "Reply";

        #endregion

        #region Commands

        public ICommand HelpCommand => new ExclusiveCommand(OnHelpClicked);

        public ICommand ClearRecipientsCommand => new ExclusiveCommand(OnClearRecipientsClicked);

        public ICommand SendCommand => new ExclusiveCommand(OnSendClicked);

        #endregion

        public MessageToOfficeViewModel(MessageToOfficePage page, GalterenMessageBoxDto message, List<NameDto> recipients)
        {
            ViewPage = page;
            Message = message;
            NamesSource = recipients;

            // An answer goes back to the sender, under the message's subject.
            if (message != null)
            {
                AddRecipient(new NameDto(message.FromUserName, message.FromUserCode));
                SubjectText = message.Subject;
            }
        }

        void AddRecipient(NameDto name)
        {
            // Picking the same UserCode twice, or picking the sender already added for an answer,
            // leaves a single entry.
            if (chosenRecipients.Any(r => r.UserCode == name.UserCode))
                return;
            chosenRecipients.Add(name);
            OnPropertyChanged(nameof(Recipients));
        }

        public async void OnAppearing()
        {
            // A message this user has not opened before is reported to the office as opened.
            if (Message == null || openedReported)
                return;
            var user = GalterenApplication.GlobalModel.User;
            // The check uses the user's Name, not the Username passed to the exchange as a
            // credential.
            if (Message.Opened.Contains(user.Name))
                return;
            try
            {
                await Network.OpenedRsMessages(new List<Guid> { Message.MessageGuid },
                    user.Ip, user.Port, user.Username, user.Password);
                openedReported = true;
                Message.AlreadyOpened = true;
            }
            catch (Exception ex)
            {
                // A failed report is only logged; the message stays readable and openedReported
                // stays false.
                AppDebug.LogException(ex);
            }
        }

        public void OnDisappearing()
        {
        }

        public async void OnBackButtonPressed()
        {
            await NavigationHelper.Pop();
        }

        private void OnClearRecipientsClicked()
        {
            chosenRecipients.Clear();
            // Resetting the picker through the setter adds nobody, since null is skipped.
            NamesItem = null;
            OnPropertyChanged(nameof(Recipients));
        }

        private async Task OnSendClicked()
        {
            // Clears any earlier error so that only this attempt's result shows.
            ErrorText = "";
            if (chosenRecipients.Count == 0)
            {
                ErrorText = "Please select a recipient";
                return;
            }
            if (string.IsNullOrWhiteSpace(MessageText))
            {
                ErrorText = "Please enter a message";
                return;
            }

            ProgressDialogue.Show("Sending message", "Please wait...");
            try
            {
                var user = GalterenApplication.GlobalModel.User;
                // A copy of the list is sent, so clearing recipients while the call runs cannot
                // alter it. A new message carries Guid.Empty as its source, and an answer carries
                // the original's MessageGuid.
                await Network.SendRsMessage(new List<NameDto>(chosenRecipients), SubjectText ?? "", MessageText.Trim(),
                    Message?.MessageGuid ?? Guid.Empty,
                    user.Ip, user.Port, user.Username, user.Password);
            }
            catch (Exception ex)
            {
                // The dialog is dismissed on both paths; on failure the page stays open and the
                // typed text is kept.
                ProgressDialogue.Dismiss();
                AppDebug.LogException(ex);
                ErrorText = ex.Message;
                return;
            }
            ProgressDialogue.Dismiss();

            Toast.Show("Message sent", "Your message was sent to the office.");
            await NavigationHelper.Pop();
        }

        private async Task OnHelpClicked()
        {
            await NavigationHelper.Push(new HelpPage(
                HelpStrings.MessageToOfficeHelp, "MessageToOfficeHelp", "Help"));
        }
    }
}
