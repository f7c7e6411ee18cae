/*
 * Records, plays back and deletes a short voice signature for a visit, enabling the Record, Play
 * and Delete buttons only when that action makes sense. The constructor builds the recorder and
 * the player and binds a view model built from the visit. Tapping Record checks microphone
 * permission first, and RecordAudio then either starts or stops recording. Playback uses the
 * recorder's own file when it has one and otherwise the view model's AudioFilePath. The player's
 * FinishedPlaying event re-enables the buttons until the back button unhooks it.
 */
using System;
using System.Threading.Tasks;
using Plugin.AudioRecorder;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Galteren.DataEntities;
using Galteren.Toolkit;
using Galteren.Utility;
using Galteren.DependencyFacades;
using Galteren.ViewModel;

namespace Galteren
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AudioRecordingPage : InactivitySensitiveContentPage
    {
        public AudioRecorderService recorder;
        public AudioPlayer player;
        private AudioRecordingViewModel viewModel;

        public AudioRecordingPage(Galteren.DataEntities.Visit v)
        {
			FixOrientation(Orientation.Portrait);

            InitializeComponent();

            ToolbarBackButton.OverrideOnBack(this, "Save and Exit", true);

            // With StopRecordingAfterTimeout set, recording ends after 15 seconds in total, or
            // after 2 seconds of silence once RecordAudio turns StopRecordingOnSilence on.
            recorder = new AudioRecorderService()
            {
                StopRecordingAfterTimeout = true,
                TotalAudioTimeout = TimeSpan.FromSeconds(15),
                AudioSilenceTimeout = TimeSpan.FromSeconds(2),
            };

            player = new AudioPlayer();
            player.FinishedPlaying += player_FinishedPlaying;

            viewModel = new AudioRecordingViewModel(this, v);
            BindingContext = viewModel;
        }

		protected override void OnAppearing()
		{
			base.OnAppearing();

			viewModel.LoadVoiceFromVisit();

			// A file path on the recorder means something was recorded through this page, so
			// playing and deleting it become available.
			if (!string.IsNullOrEmpty(recorder.FilePath))
			{
				PlayButton.IsEnabled = true;
				DeleteButton.IsEnabled = true;
			}

			// Orientation is locked on every appearance, not only when the page is built.
			FixOrientation(Orientation.Portrait);
		}

        /// <summary>
        /// Record stays enabled here, so a new signature can be recorded right after deleting.
        /// </summary>
        private void Delete_Clicked(object sender, EventArgs e)
        {
            PlayButton.IsEnabled = false;
            DeleteButton.IsEnabled = false;
            
            DeleteAudio(); 
        }

        private void DeleteAudio()
        {
            viewModel.DeleteVoiceSignature();
        }


        private async void Record_Clicked(object sender, EventArgs e)
        {
            var microphoneStatus = await Permissions.CheckStatusAsync<Permissions.Microphone>();

            if (microphoneStatus.Equals(PermissionStatus.Granted))
            {
                await RecordAudio();
            }
            else
            {
                // Recording does not start after this request, even if the user grants access;
                // they must tap Record again.
                await RequestUserMicrophonePermission();
            }
        }

        private async Task MicrophoneFailurePrompt()
        {
            var iosSettings = (GalterenApplication.Device.IsIos()) ? "\n\nGo to Settings | Galteren | Microphone and toggle it on" : "";
            await Alert.NotifyDismissible("Cannot obtain Voice Signature",
                                          $"Can not obtain voice signature without enabling microphone permissions.{iosSettings}",
                                          "OK");
        }

        private async Task<PermissionStatus> RequestUserMicrophonePermission()
        {
            // The status is checked again, and the user is asked only when access is not already
            // granted; any final status other than Granted shows the explanatory prompt.
            var status = await Permissions.CheckStatusAsync<Permissions.Microphone>();

            if (status != PermissionStatus.Granted)
            {
                status = await Permissions.RequestAsync<Permissions.Microphone>();
            }

            if (status != PermissionStatus.Granted)
            {
                await MicrophoneFailurePrompt();
            }

            return status;
        }


        async Task RecordAudio()
        {
            try
            {
                // The same button both starts and stops, depending on whether the recorder is
                // currently recording.
                if (!recorder.IsRecording)
                {
                    recorder.StopRecordingOnSilence = true;
                    RecordButton.IsEnabled = false;
                    PlayButton.IsEnabled = false;
                    DeleteButton.IsEnabled = false;

                    // The outer await returns once recording has begun; the inner task finishes
                    // with the file path when recording ends by silence, timeout or the stop
                    // branch below, so Record is re-enabled meanwhile to act as the stop button.
                    Task<string> rec = await recorder.StartRecording();
                    RecordButton.Text = "Stop Recording";
                    RecordButton.IsEnabled = true;

                    // A null path means no file was produced; otherwise the file's stream is
                    // opened and closed at once.
                    if (await rec != null)
                    {
                        var stream = recorder.GetAudioFileStream();
                        stream.Dispose();
                    }

                    RecordButton.Text = "Record";
                    DeleteButton.IsEnabled = true;
                    PlayButton.IsEnabled = true;
 
                }
                else
                {
                    RecordButton.IsEnabled = false;
                    // Finishing the stop also completes the inner task awaited in the start
                    // branch, which then resets the button text and enables Play and Delete.
                    await recorder.StopRecording(true);
                    RecordButton.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                // Any failure while starting or stopping is logged and shown to the user.
                AppDebug.Log($"ERROR: {ex.Message} unhandled inRecordAudio");
                await Alert.NotifyDismissible("Problem with recording", 
                    "Cannot record voice signature.",
                    "OK");
            }
        }

        private async void Play_Clicked(object sender, EventArgs e)
        {
            await PlayAudio();
        }

        async Task PlayAudio()
        {
            try
            {
                // When the recorder has no file, the signature loaded by the view model is played
                // instead.
                var filePath = recorder.GetAudioFilePath();

                if (filePath != null)
                {
                    PlayButton.IsEnabled = false;
                    RecordButton.IsEnabled = false;
                    DeleteButton.IsEnabled = false;
                    player.Play(filePath);
                }
                else
                {
                    var encounterFilePath = viewModel.AudioFilePath;

                    PlayButton.IsEnabled = false;
                    RecordButton.IsEnabled = false;
                    DeleteButton.IsEnabled = false;
                    player.Play(encounterFilePath);
                }
            }
            catch (Exception ex)
            {
                AppDebug.Log($"ERROR: {ex.Message} unhandled inPlayAudio");
                await Alert.NotifyDismissible("Problem with playback", 
                    "Cannot playback voice signature.",
                    "OK");
            }
        }

        /// <summary>
        /// Playback disabled all three buttons, and this handler restores them when it ends.
        /// </summary>
        private void player_FinishedPlaying(object sender, EventArgs e)
        {
            PlayButton.IsEnabled = true;
            RecordButton.IsEnabled = true;
            DeleteButton.IsEnabled = true;           
        }

        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();

            viewModel.OnBackButtonPressed();

            player.FinishedPlaying -= player_FinishedPlaying;

            // Returning true marks the back press as handled, so the platform's default back
            // navigation does not run here.
            return true;
        }
    }
}
