// Stand-in for Mono.Android (Android host): MediaRecorder. The host has no microphone: the recorder hears a tone whose
// loudness is HostDevice.MicrophoneLevel (0 = silence) and writes it, whatever output format was asked, as a RIFF/WAVE
// file (8 kHz, 16-bit mono) of the recorded length, which the MediaPlayer stand-in plays back.
using System;
using System.Diagnostics;
using System.IO;
using Android.App;

namespace Android.Media
{
    public enum AudioSource
    {
        Default = 0,
        Mic = 1
    }

    public enum OutputFormat
    {
        Default = 0,
        ThreeGpp = 1,
        Mpeg4 = 2
    }

    public enum AudioEncoder
    {
        Default = 0,
        AmrNb = 1,
        Aac = 3
    }

    public class MediaRecorder : Java.Lang.Object
    {
        internal const int SampleRate = 8000;
        private readonly Stopwatch _clock = new Stopwatch();
        private string _outputFile;

        /// <summary>
        /// Android returns the peak since the previous call, and 0 on the first call; here every
        /// call while recording returns the same level.
        /// </summary>
        public int MaxAmplitude => _clock.IsRunning ? Math.Clamp(HostDevice.MicrophoneLevel, 0, short.MaxValue) : 0;

        public void SetAudioSource(AudioSource audioSource)
        {
        }

        public void SetOutputFormat(OutputFormat outputFormat)
        {
        }

        public void SetAudioEncoder(AudioEncoder audioEncoder)
        {
        }

        public void SetOutputFile(string path) => _outputFile = path;

        public void Prepare()
        {
            if (_outputFile == null)
                throw new Java.Lang.IllegalStateException("No output file set");
            File.WriteAllBytes(_outputFile, Array.Empty<byte>());
        }

        public void Start() => _clock.Restart();

        public void Stop()
        {
            if (!_clock.IsRunning)
                throw new Java.Lang.IllegalStateException("stop called in an invalid state");
            _clock.Stop();
            var samples = (int)(_clock.ElapsedMilliseconds * SampleRate / 1000);
            var level = (short)Math.Clamp(HostDevice.MicrophoneLevel, 0, short.MaxValue);
            using var writer = new BinaryWriter(File.Create(_outputFile));
            writer.Write("RIFF"u8);
            writer.Write(36 + samples * 2);
            writer.Write("WAVEfmt "u8);
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)1);
            writer.Write(SampleRate);
            writer.Write(SampleRate * 2);
            writer.Write((short)2);
            writer.Write((short)16);
            writer.Write("data"u8);
            writer.Write(samples * 2);
            for (var i = 0; i < samples; i++)
                writer.Write((short)(i % 2 == 0 ? level : -level));
        }

        public void Reset()
        {
            _clock.Reset();
            _outputFile = null;
        }

        /// <summary>
        /// Unlike Android, the recorder stays usable after this and still holds its output file.
        /// </summary>
        public void Release() => _clock.Reset();
    }
}
