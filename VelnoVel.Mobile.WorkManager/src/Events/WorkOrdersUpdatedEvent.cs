/*
 * Messenger message that reports changed work orders, carried in a CollectionUpdatedEventArgs of
 * WorkOrder.
 */
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class WorkOrdersUpdatedEvent : MvxMessage
    {
        public WorkOrdersUpdatedEvent(object sender, CollectionUpdatedEventArgs<WorkOrder> args) : base(sender)
        {
            Args = args;
        }

        public CollectionUpdatedEventArgs<WorkOrder> Args { get; }
    }
}
