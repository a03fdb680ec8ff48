/*
 * Latest action on an ISoundRecord; None is the default zero value.
 */
namespace VelnoVel.Mobile.Core.Device
{
	public enum SoundRecordAction
	{
		None,
		StartRecord,
		StopRecord,
		StartPlayback,
		PausePlayback,
		StopPlayback
	}
}
