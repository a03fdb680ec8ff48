/*
 * Messenger message that carries the integer id of a deleted work task labour entry.
 */
using MvvmCross.Plugin.Messenger;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class WorkTaskLabourDeletedEvent : MvxMessage
    {
        public WorkTaskLabourDeletedEvent(object sender, int id) : base(sender)
        {
            Id = id;
        }

        public int Id { get; }
    }
}
