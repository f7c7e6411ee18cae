/*
 * Lets the user capture a photo for a visit, give it a title and send it to the office. A capture
 * first needs the camera permission; it stores the image bytes in photo and shows them as a
 * preview. Sending is possible only once there is both a photo and a non-blank title. The send
 * call keys the photo to the visit's client and, on success, confirms and leaves the page.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Galteren.DataEntities;
using Galteren.DependencyFacades;
using Galteren.Model;
using Galteren.PelneLio;
using Galteren.Utility;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Galteren.ViewModel
{
    /// <summary>
    /// Takes a photo with the camera and sends it, with its title, to the office for the visit's client.
    /// </summary>
    public class TakePhotoViewModel : ViewModelBase<TakePhotoPage>
    {
        private readonly Visit currentVisit;

        /// <summary>
        /// Null until the first successful capture; each new capture replaces it, and the latest
        /// one is what gets sent.
        /// </summary>
        private byte[] photo;

        #region Properties

        string commentText = "";

        /// <summary>
        /// The photo's title; SendPhotoCommand is handed out anew so the button rechecks whether it can send.
        /// </summary>
        public string CommentText
        {
            get => commentText;
            set
            {
                commentText = value;
                OnPropertyChanged(nameof(CommentText));
                OnPropertyChanged(nameof(SendPhotoCommand));
            }
        }

        ImageSource resultImageSource;

        public ImageSource ResultImageSource
        {
            get => resultImageSource;
            set
            {
                resultImageSource = value;
                OnPropertyChanged(nameof(ResultImageSource));
            }
        }

        /// <summary>
        /// A whitespace-only title counts as missing, so a title of "  " keeps the button disabled.
        /// </summary>
        public bool CanSendPhoto => photo != null && !string.IsNullOrWhiteSpace(CommentText);

        #endregion

        #region Commands

        public ICommand HelpCommand => new ExclusiveCommand(OnHelpClicked);

        public ICommand TakePhotoCommand => new ExclusiveCommand(OnTakePhotoClicked);

        public ICommand SendPhotoCommand => new ExclusiveCommand(OnSendPhotoClicked, () => CanSendPhoto);

        #endregion

        public TakePhotoViewModel(TakePhotoPage page, Visit v)
        {
            ViewPage = page;
            currentVisit = v;
        }

        public async void OnBackButtonPressed()
        {
            await NavigationHelper.Pop();
        }

        private async Task OnTakePhotoClicked()
        {
            if (await RequestUserCameraPermission() != PermissionStatus.Granted)
                return;

            try
            {
                var result = await MediaPicker.CapturePhotoAsync();
                // A null result means the user left the camera without a photo.
                if (result == null)
                    return;

                using (var stream = await result.OpenReadAsync())
                using (var memory = new MemoryStream())
                {
                    await stream.CopyToAsync(memory);
                    // The bytes are copied out inside the using blocks, so they outlive the camera
                    // stream.
                    photo = memory.ToArray();
                }
                // The factory opens a new stream over the captured array on each call, so every
                // reload reads from the start.
                var bytes = photo;
                ResultImageSource = ImageSource.FromStream(() => new MemoryStream(bytes));
                // Notifying SendPhotoCommand makes the binding fetch a new command, whose
                // CanSendPhoto now sees the photo.
                OnPropertyChanged(nameof(SendPhotoCommand));
            }
            catch (Exception ex)
            {
                AppDebug.LogException(ex);
                await Alert.Notify("Cannot take photo", ex.Message);
            }
        }

        private async Task<PermissionStatus> RequestUserCameraPermission()
        {
            var status = await Permissions.CheckStatusAsync<Permissions.Camera>();

            if (status != PermissionStatus.Granted)
            {
                // The system prompt is shown only when the current status is not already granted.
                status = await Permissions.RequestAsync<Permissions.Camera>();
            }

            if (status != PermissionStatus.Granted)
            {
                // Only iOS gets the extra hint about where to switch the permission on.
                var iosSettings = (GalterenApplication.Device.IsIos()) ? "\n\nGo to Settings | Galteren | Camera and toggle it on" : "";
                await Alert.NotifyDismissible("Cannot take photo",
                                              $"Can not take a photo without enabling camera permissions.{iosSettings}",
                                              "OK");
            }

            return status;
        }

        private async Task OnSendPhotoClicked()
        {
            ProgressDialogue.Show("Sending photo", "Please wait...");
            try
            {
                var user = GalterenApplication.GlobalModel.User;
                // The client key joins OffCode, ClientNo and AdmitNo with no separator, so "A",
                // "12" and "3" give "A123". The time is DateTime.Now in the current culture's
                // default format.
                await Network.SendPhoto(currentVisit.OffCode + currentVisit.ClientNo + currentVisit.AdmitNo,
                    CommentText.Trim(), "Photo", DateTime.Now.ToString(), photo,
                    user.Ip, user.Port, user.Username, user.Password);
            }
            catch (Exception ex)
            {
                ProgressDialogue.Dismiss();
                AppDebug.LogException(ex);
                // On failure the page stays open with the photo and title kept, so Send can be
                // pressed again.
                await Alert.Notify("Photo not sent", ex.Message);
                return;
            }
            ProgressDialogue.Dismiss();

            await Alert.Notify("Photo sent", "The office has received the photo.");
            await NavigationHelper.Pop();
        }

        private async Task OnHelpClicked()
        {
            await NavigationHelper.Push(new HelpPage(
                HelpStrings.TakePhotoHelp, "TakePhotoHelp", "Help"));
        }
    }
}
