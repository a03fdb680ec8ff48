/*
 * MvvmCross messenger message carrying only its sender and a Back flag, with no separate args
 * object.
 */
using MvvmCross.Plugin.Messenger;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class FailureAnalysisBackNavigatedEvent : MvxMessage
    {
        public FailureAnalysisBackNavigatedEvent(object sender, bool back) : base(sender)
        {
            Back = back;
        }

        public bool Back { get; }
    }
}
