/*
 * Callbacks for when sound playback or recording stops, attached through
 * ISoundRecord.SoundRecordListener.
 */
namespace VelnoVel.Mobile.Core.Device
{
	public interface ISoundRecordListener
	{
		void OnPlaybackStopped();

		void OnRecordingStopped();
	}
}
