// Stand-in for Mono.Android (Android host): MediaPlayer. It plays RIFF/WAVE files (what the MediaRecorder stand-in
// writes) silently: the position follows the clock while playing and Completion is raised on the creating thread's
// looper when the end is reached.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Android.OS;

namespace Android.Media
{
    public class MediaPlayer : Java.Lang.Object
    {
        private readonly Handler _handler = new Handler();
        private readonly Stopwatch _clock = new Stopwatch();
        private readonly Action _complete;
        private string _path;
        private int _duration = -1;
        private int _startPosition;

        public MediaPlayer()
        {
            _complete = OnComplete;
        }

        public event EventHandler Completion;

        public int Duration => _duration;

        public int CurrentPosition => _duration < 0 ? 0 : Math.Min(_duration, _startPosition + (int)_clock.ElapsedMilliseconds);

        public bool IsPlaying => _clock.IsRunning;

        public void SetDataSource(string path) => _path = path;

        /// <summary>Reads the length from the WAVE header (byte rate and data chunk size).</summary>
        public void Prepare()
        {
            if (_path == null)
                throw new Java.Lang.IllegalStateException("No data source set");
            try
            {
                using var reader = new BinaryReader(File.OpenRead(_path));
                // Only RIFF/WAVE content is accepted; anything else, which Android might play,
                // fails with the same IOException.
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "RIFF" || Encoding.ASCII.GetString(reader.ReadBytes(8), 4, 4) != "WAVE")
                    throw new Java.IO.IOException("Prepare failed.: status=0x1");
                var byteRate = 0;
                while (true)
                {
                    var chunk = Encoding.ASCII.GetString(reader.ReadBytes(4));
                    var size = reader.ReadInt32();
                    if (chunk == "fmt ")
                    {
                        reader.ReadBytes(8);
                        byteRate = reader.ReadInt32();
                        reader.ReadBytes(size - 12);
                    }
                    else if (chunk == "data" && byteRate > 0)
                    {
                        _duration = (int)(size * 1000L / byteRate);
                        return;
                    }
                    else
                        reader.ReadBytes(size);
                }
            }
            catch (Exception e) when (e is IOException or ArgumentException)
            {
                throw new Java.IO.IOException("Prepare failed.: status=0x1");
            }
        }

        public void Start()
        {
            if (_duration < 0)
                throw new Java.Lang.IllegalStateException("start called in an invalid state");
            if (_startPosition >= _duration)
                _startPosition = 0;
            _clock.Restart();
            _handler.RemoveCallbacks(_complete);
            _handler.PostDelayed(_complete, _duration - _startPosition);
        }

        public void Pause()
        {
            _startPosition = CurrentPosition;
            _clock.Reset();
            _handler.RemoveCallbacks(_complete);
        }

        public void SeekTo(int msec)
        {
            var playing = IsPlaying;
            Pause();
            _startPosition = Math.Clamp(msec, 0, Math.Max(0, _duration));
            if (playing)
                Start();
        }

        public void Stop()
        {
            // Android needs Prepare again after Stop before Start; this player keeps its duration
            // and can start straight away.
            Pause();
            _startPosition = 0;
        }

        public void Reset()
        {
            Stop();
            _path = null;
            _duration = -1;
        }

        /// <summary>
        /// Android leaves a released player unusable; here it is only reset and can take a new
        /// source.
        /// </summary>
        public void Release() => Reset();

        private void OnComplete()
        {
            _startPosition = _duration;
            _clock.Reset();
            Completion?.Invoke(this, EventArgs.Empty);
        }
    }
}
