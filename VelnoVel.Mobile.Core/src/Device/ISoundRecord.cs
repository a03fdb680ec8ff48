/*
 * Audio recording and playback contract: Initialize takes a target file path, start, stop, pause
 * and seek calls drive recording and playback, and an optional listener is told when either stops.
 */
namespace VelnoVel.Mobile.Core.Device
{
	public interface ISoundRecord
	{
		SoundRecordAction CurrentSoundRecordAction { get; }
		int GetCurrentPositionInMilliSeconds { get; }
		int GetSoundAmplitudeInDecibels { get; }
		int GetTotalFileDurationInMilliSeconds { get; }
		ISoundRecordListener SoundRecordListener { get; set; }

		void Dispose();
		void Initialize(string targetFilePath);
		void PausePlayback();
		void PlaybackSeekTo(int newPlaybackTimePosition);
		void StartPlayback();
		void StartRecording();
		void StopPlayback();
		void StopRecording();
	}
}
