/*
 * Messenger message that carries updated work order errors together with the errors that were
 * deleted.
 */
using MvvmCross.Plugin.Messenger;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class WorkOrderErrorsUpdatedEvent : MvxMessage
    {
        public WorkOrderErrorsUpdatedEvent(object sender, WorkOrderErrorsCollectionUpdatedEventArgs args) : base(sender)
        {
            Args = args;
        }

        public WorkOrderErrorsCollectionUpdatedEventArgs Args { get; }
    }
}
