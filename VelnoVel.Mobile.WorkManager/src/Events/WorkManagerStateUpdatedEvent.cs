/*
 * Messenger message that publishes an updated IWorkManagerStateBundle to subscribers.
 */
using MvvmCross.Plugin.Messenger;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class WorkManagerStateUpdatedEvent : MvxMessage
    {
        public WorkManagerStateUpdatedEvent(object sender, IWorkManagerStateBundle args) : base(sender)
        {
            Args = args;
        }

        public IWorkManagerStateBundle Args { get; }
    }
}
