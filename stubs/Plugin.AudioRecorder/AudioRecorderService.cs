// Stand-in for Plugin.AudioRecorder (AudioRecorderService): the microphone hears the WAV file Xamarin.Essentials.StandIn names (none: silence) in real time and the take is written as a 16-bit mono PCM WAV file.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Plugin.AudioRecorder
{
    public class AudioRecorderService
    {
        /// <summary>A 100 ms block whose loudest sample stays below this (0..1) is silence.</summary>
        const float SilenceThreshold = .15f;
        const int BlockMs = 100;

        public bool StopRecordingAfterTimeout { get; set; } = true;
        public TimeSpan TotalAudioTimeout { get; set; } = TimeSpan.FromSeconds(30);
        public bool StopRecordingOnSilence { get; set; } = true;
        public TimeSpan AudioSilenceTimeout { get; set; } = TimeSpan.FromSeconds(2);
        public int PreferredSampleRate { get; set; } = 44100;
        public string FilePath { get; set; }
        public bool IsRecording { get; private set; }

        string takePath;
        Task recording = Task.CompletedTask;
        volatile bool stop, keepResult;
        readonly ManualResetEventSlim stopSignal = new ManualResetEventSlim();

        /// <summary>Starts a take; the returned task completes with the file path when the take ends.</summary>
        public Task<Task<string>> StartRecording()
        {
            if (FilePath == null)
                FilePath = Path.Combine(Path.GetTempPath(), "ARS_recording.wav");
            // Unlike the plugin, which records from the device microphone, this stub takes its
            // samples from the WAV file StandIn names, resampled to PreferredSampleRate. A take
            // ends when that file runs out. With no file, it writes silence, so with the default
            // StopRecordingOnSilence the take stops after AudioSilenceTimeout, which is 2 s.
            var mic = StandIn.MicrophoneWavPath;
            var input = string.IsNullOrEmpty(mic) ? null : Wav.ReadMono(mic, PreferredSampleRate);
            var done = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            stop = false;
            keepResult = true;
            stopSignal.Reset();
            IsRecording = true;
            takePath = FilePath;
            recording = Task.Run(() => Record(input, takePath, PreferredSampleRate, done));
            return Task.FromResult(done.Task);
        }

        void Record(short[] input, string path, int rate, TaskCompletionSource<string> done)
        {
            try
            {
                int block = rate * BlockMs / 1000, written = 0;
                TimeSpan? silentSince = null;
                var clock = System.Diagnostics.Stopwatch.StartNew();
                using (var file = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read))
                {
                    Wav.WriteHeader(file, rate, 0);
                    for (int n = 0; !stop; n++)
                    {
                        if (input != null && written >= input.Length)
                            break;    // the end of what the microphone hears
                        int count = input == null ? block : Math.Min(block, input.Length - written);
                        var bytes = new byte[count * 2];
                        float level = 0;
                        for (int i = 0; input != null && i < count; i++)
                        {
                            short s = input[written + i];
                            bytes[2 * i] = (byte)s;
                            bytes[2 * i + 1] = (byte)(s >> 8);
                            level = Math.Max(level, Math.Abs(s / 32768f));
                        }
                        file.Write(bytes, 0, bytes.Length);
                        written += count;
                        var heard = TimeSpan.FromSeconds((double)written / rate);
                        if (level > SilenceThreshold)
                            silentSince = null;
                        else if (silentSince == null)
                            silentSince = heard - TimeSpan.FromSeconds((double)count / rate);
                        if (StopRecordingOnSilence && heard - silentSince >= AudioSilenceTimeout)
                            break;
                        if (StopRecordingAfterTimeout && heard >= TotalAudioTimeout)
                            break;
                        var wait = (n + 1) * BlockMs - clock.ElapsedMilliseconds;
                        if (wait > 0)
                            stopSignal.Wait((int)wait);
                    }
                    file.Position = 0;
                    Wav.WriteHeader(file, rate, written * 2);
                }
                IsRecording = false;
                done.TrySetResult(keepResult ? path : null);
            }
            catch (Exception ex)
            {
                IsRecording = false;
                done.TrySetException(ex);
            }
        }

        /// <summary>Ends the take; with continueProcessing false the take's task gives null.</summary>
        public Task StopRecording(bool continueProcessing = true)
        {
            keepResult = continueProcessing;
            stop = true;
            stopSignal.Set();
            return recording;
        }

        /// <summary>The last take's file; null before any take.</summary>
        public string GetAudioFilePath() => takePath;

        public Stream GetAudioFileStream() =>
            takePath == null ? null : new FileStream(takePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
    }
}
