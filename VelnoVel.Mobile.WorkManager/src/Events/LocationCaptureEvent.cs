/*
 * MvvmCross messenger message that tells subscribers whether location capture is on, a flag fixed
 * when the message is built.
 */
using MvvmCross.Plugin.Messenger;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class LocationCaptureEvent : MvxMessage
    {
        public bool IsCapturing { get; }

        public LocationCaptureEvent(object sender, bool isCapturing)
            : base(sender)
        {
            IsCapturing = isCapturing;
        }
    }
}
