// Stand-in for Plugin.AudioRecorder (AudioPlayer): the speaker; nothing is heard, FinishedPlaying comes once the WAV file's duration has passed.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.AudioRecorder
{
    public class AudioPlayer
    {
        public event EventHandler FinishedPlaying;

        /// <summary>FinishedPlaying is raised on the caller's SynchronizationContext when it has one.</summary>
        public void Play(string pathName)
        {
            var duration = Wav.Duration(pathName);
            var context = SynchronizationContext.Current;
            Task.Delay(duration).ContinueWith(_ =>
            {
                if (context != null)
                    context.Post(s => FinishedPlaying?.Invoke(this, EventArgs.Empty), null);
                else
                    FinishedPlaying?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
