/*
 * Messenger message that reports changed work order downtimes, carried in a
 * CollectionUpdatedEventArgs of WorkOrderDowntime.
 */
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class WorkOrderDowntimesUpdatedEvent : MvxMessage
    {
        public WorkOrderDowntimesUpdatedEvent(object sender, CollectionUpdatedEventArgs<WorkOrderDowntime> args) : base(sender)
        {
            Args = args;
        }
        
        public CollectionUpdatedEventArgs<WorkOrderDowntime> Args { get; }
    }
}
