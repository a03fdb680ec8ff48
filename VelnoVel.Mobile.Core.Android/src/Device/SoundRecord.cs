/*
 * Drives one audio file through recording and playback. Initialize sets the path, StartRecording
 * writes AAC in an MPEG-4 container from the microphone, and StartPlayback reads the same path
 * back. Starting a recording releases the player, and creating a player releases the recorder.
 * CurrentSoundRecordAction tracks the last step taken, and the listener is told when recording
 * stops and when playback reaches its end.
 */
using System;
using Android.Media;

namespace VelnoVel.Mobile.Core.Device
{
    /// <summary>
    /// Records sound into one file with the MediaRecorder and plays that file back with a MediaPlayer.
    /// </summary>
    public class SoundRecord : ISoundRecord
    {
        private const int SilenceInDecibels = -50;
        private string _targetFilePath;
        private MediaRecorder _recorder;
        private MediaPlayer _player;

        public SoundRecordAction CurrentSoundRecordAction { get; private set; }

        public int GetCurrentPositionInMilliSeconds => _player?.CurrentPosition ?? 0;

        /// <summary>
        /// The loudest sound since the last call, in decibels below full scale (-50 to 0).
        /// </summary>
        public int GetSoundAmplitudeInDecibels
        {
            get
            {
                var amplitude = _recorder?.MaxAmplitude ?? 0;
                // MaxAmplitude ranges from 0 to 32767, so the ratio to full scale is converted to
                // decibels and clamped at -50. For example, 327 gives about -40.02, which the int
                // cast truncates to -40, and 10 gives about -70 and is clamped to -50. A value of
                // 0 would give minus infinity, so it maps straight to -50.
                return amplitude == 0 ? SilenceInDecibels : Math.Max(SilenceInDecibels, (int)(20 * Math.Log10(amplitude / 32767.0)));
            }
        }

        public int GetTotalFileDurationInMilliSeconds => _player?.Duration ?? 0;

        public ISoundRecordListener SoundRecordListener { get; set; }

        public void Initialize(string targetFilePath)
        {
            _targetFilePath = targetFilePath;
        }

        public void StartRecording()
        {
            // A player left over from earlier playback is released before recording over the same
            // path.
            ReleasePlayer();
            _recorder = new MediaRecorder();
            _recorder.SetAudioSource(AudioSource.Mic);
            // MediaRecorder needs the audio source, then the output format, then the encoder and
            // file, then Prepare before Start; out of that order it throws IllegalStateException.
            _recorder.SetOutputFormat(OutputFormat.Mpeg4);
            _recorder.SetAudioEncoder(AudioEncoder.Aac);
            _recorder.SetOutputFile(_targetFilePath);
            _recorder.Prepare();
            _recorder.Start();
            CurrentSoundRecordAction = SoundRecordAction.StartRecord;
        }

        public void StopRecording()
        {
            // Stopping with no active recording does nothing and does not notify the listener.
            if (_recorder == null)
                return;

            _recorder.Stop();
            ReleaseRecorder();
            CurrentSoundRecordAction = SoundRecordAction.StopRecord;
            SoundRecordListener?.OnRecordingStopped();
        }

        /// <summary>
        /// Starts from the beginning, or resumes where playback was paused.
        /// </summary>
        public void StartPlayback()
        {
            // A paused player is still set, so it simply resumes. A new player is created and
            // prepared only when none exists: before the first playback, or after a stop or
            // completion.
            if (_player == null)
            {
                ReleaseRecorder();
                _player = new MediaPlayer();
                _player.Completion += OnPlaybackCompleted;
                _player.SetDataSource(_targetFilePath);
                _player.Prepare();
            }

            _player.Start();
            CurrentSoundRecordAction = SoundRecordAction.StartPlayback;
        }

        public void PausePlayback()
        {
            _player?.Pause();
            CurrentSoundRecordAction = SoundRecordAction.PausePlayback;
        }

        public void PlaybackSeekTo(int newPlaybackTimePosition)
        {
            _player?.SeekTo(newPlaybackTimePosition);
        }

        public void StopPlayback()
        {
            // Stopping releases the player, so the next StartPlayback begins again from the start
            // of the file.
            _player?.Stop();
            ReleasePlayer();
            CurrentSoundRecordAction = SoundRecordAction.StopPlayback;
        }

        /// <summary>
        /// Releases the recorder and the player; the target file stays set for the next recording.
        /// </summary>
        public void Dispose()
        {
            ReleaseRecorder();
            ReleasePlayer();
            CurrentSoundRecordAction = SoundRecordAction.None;
        }

        /// <summary>
        /// Reaching the end does what StopPlayback does, and also notifies the listener, which
        /// StopPlayback does not.
        /// </summary>
        private void OnPlaybackCompleted(object sender, EventArgs e)
        {
            ReleasePlayer();
            CurrentSoundRecordAction = SoundRecordAction.StopPlayback;
            SoundRecordListener?.OnPlaybackStopped();
        }

        private void ReleaseRecorder()
        {
            _recorder?.Release();
            _recorder = null;
        }

        private void ReleasePlayer()
        {
            if (_player == null)
                return;

            // The handler is unhooked before Release so a released player no longer calls back
            // into this object.
            _player.Completion -= OnPlaybackCompleted;
            _player.Release();
            _player = null;
        }
    }
}
