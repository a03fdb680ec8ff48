/*
 * Messenger message that carries the integer id of a deleted work order downtime.
 */
using MvvmCross.Plugin.Messenger;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class WorkOrderDowntimeDeletedEvent : MvxMessage
    {
        public WorkOrderDowntimeDeletedEvent(object sender, int id) : base(sender)
        {
            Id = id;
        }

        public int Id { get; }
    }
}
