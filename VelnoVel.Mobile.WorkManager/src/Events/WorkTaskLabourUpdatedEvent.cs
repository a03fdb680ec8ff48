/*
 * Messenger message that reports changed work task labour entries, carried in a
 * CollectionUpdatedEventArgs of WorkTaskLabour.
 */
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class WorkTaskLabourUpdatedEvent : MvxMessage
    {
        public WorkTaskLabourUpdatedEvent(object sender, CollectionUpdatedEventArgs<WorkTaskLabour> args) : base(sender)
        {
            Args = args;
        }

        public CollectionUpdatedEventArgs<WorkTaskLabour> Args { get; }
    }
}
