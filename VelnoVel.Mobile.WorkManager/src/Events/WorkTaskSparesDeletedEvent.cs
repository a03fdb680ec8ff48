/*
 * Messenger message that reports deleted task spares, carrying the affected work order ids in
 * WorkOrderChildrenChangedEventArgs.
 */
using MvvmCross.Plugin.Messenger;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class WorkTaskSparesDeletedEvent : MvxMessage
    {
        public WorkTaskSparesDeletedEvent(object sender, WorkOrderChildrenChangedEventArgs args) : base(sender)
        {
            Args = args;
        }

        public WorkOrderChildrenChangedEventArgs Args { get; }
    }
}
