using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.Core.Device;

namespace VelnoVel.Mobile.Core.Messages
{
	/// <summary>
	/// Raised by the platform's sound recorder when another app takes the audio focus; tells what the recorder did.
	/// </summary>
	public class AudioFocusLostEvent : MvxMessage
	{
		public AudioFocusLostEvent(object sender, AudioFocusLostEventArgs args) : base(sender)
		{
			Args = args;
		}

		public AudioFocusLostEventArgs Args { get; }
	}

	public class AudioFocusLostEventArgs
	{
		public AudioFocusLostEventArgs(SoundRecordAction soundRecordAction)
		{
			SoundRecordAction = soundRecordAction;
		}

		public SoundRecordAction SoundRecordAction { get; }
	}
}
