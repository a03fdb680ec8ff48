/*
 * Messenger message that reports updated task spares, carrying the affected work order ids in
 * WorkOrderChildrenChangedEventArgs.
 */
using MvvmCross.Plugin.Messenger;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class WorkTaskSparesUpdatedEvent : MvxMessage
    {
        public WorkTaskSparesUpdatedEvent(object sender, WorkOrderChildrenChangedEventArgs args) : base(sender)
        {
            Args = args;
        }

        public WorkOrderChildrenChangedEventArgs Args { get; }
    }
}
