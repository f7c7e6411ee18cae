/*
 * Lets the user play back, keep or delete a recorded voice signature for a visit. The page's
 * AudioRecorderService is shared with this view model. LoadVoiceFromVisit writes the visit's
 * stored compressed bytes back out as an audio file so the page can play it. Pressing back
 * compresses the current recording into the visit and saves the incomplete visit, and
 * DeleteVoiceSignature clears both the file and the stored bytes.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Galteren.DataEntities;
using Galteren.Utility;
using Galteren.PelneLio;
using Galteren.DependencyFacades;
using Plugin.AudioRecorder;


namespace Galteren.ViewModel
{
    public class AudioRecordingViewModel : ViewModelBase<AudioRecordingPage>
    {
        private AudioRecorderService recorder;
        public AudioPlayer player;
        private Visit currentVisit;

        /// <summary>
        /// The recorder comes from the page, so paths read through it here refer to the same
        /// recording the page controls.
        /// </summary>
        public AudioRecordingViewModel(AudioRecordingPage page, Visit v)
        {
            ViewPage = page;
            recorder = page.recorder;
            currentVisit = v;
        }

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
            await NavigationHelper.Push(new HelpPage(Model.HelpStrings.VoiceSignatureHelp, "VoiceSignatureHelp", "Help"));
        }

        #endregion

        public string AudioFilePath
        {
            get
            {
                return currentVisit.AudioFilePath;
            }
        }

        /// <summary>
        /// Does nothing when the stored bytes are empty. Otherwise it decompresses them to the
        /// visit's saved path and points the recorder there. VoiceSignatureBytes must not be null,
        /// since its Length is read.
        /// </summary>
        public void LoadVoiceFromVisit()
        {
            if(!currentVisit.VoiceSignatureBytes.Length.Equals(0))
            {
                var audioStream = MobileUtil.Decompress(currentVisit.VoiceSignatureBytes);
                recorder.FilePath = currentVisit.AudioFilePath;
                FileIO.CopyStreamToFile(audioStream, recorder.FilePath);
            }
        }
        /// <summary>
        /// Writes the recorder's file path onto the visit and stores the compressed file contents
        /// in VoiceSignatureBytes. If there is no file, the visit keeps its earlier values.
        /// </summary>
        private void SaveVoiceToVisit()
        {
            // A take deleted on the page has no file left, so it is not saved again.
            if (File.Exists(recorder.GetAudioFilePath()))
            {
                // The stream is fetched again on the next lines, so this call's result is only
                // closed.
                recorder.GetAudioFileStream().Dispose();

                currentVisit.AudioFilePath = recorder.GetAudioFilePath();
                using (var audioStream = recorder.GetAudioFileStream())
                    currentVisit.VoiceSignatureBytes = MobileUtil.Compress(audioStream);
                // Don't think we're done?  save the incomplete visit, so we don't loose the signatures on crash!
                GalterenApplication.SaveIncompleteVisit();
            }
        }

        /// <summary>
        /// Saving runs before Pop, so the recording is on the visit before the page goes away.
        /// </summary>
        public async void OnBackButtonPressed()
        {
            SaveVoiceToVisit();
            await NavigationHelper.Pop();
        }

        /// <summary>
        /// Clearing both the path and the bytes means a later LoadVoiceFromVisit sees Length 0 and
        /// writes no file. The emptied visit is then saved.
        /// </summary>
        public void DeleteVoiceSignature()
        {
            currentVisit.AudioFilePath = "";
            currentVisit.VoiceSignatureBytes = new byte[0];
            if (File.Exists(recorder.GetAudioFilePath()))
                File.Delete(recorder.GetAudioFilePath());

            GalterenApplication.SaveIncompleteVisit();
        }
    }
}
