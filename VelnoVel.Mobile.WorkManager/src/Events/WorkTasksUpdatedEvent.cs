/*
 * Messenger message that reports changed work tasks, carried in a CollectionUpdatedEventArgs of
 * WorkTask.
 */
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class WorkTasksUpdatedEvent : MvxMessage
    {
        public WorkTasksUpdatedEvent(object sender, CollectionUpdatedEventArgs<WorkTask> args) : base(sender)
        {
            Args = args;
        }

        public CollectionUpdatedEventArgs<WorkTask> Args { get; }
    }
}
