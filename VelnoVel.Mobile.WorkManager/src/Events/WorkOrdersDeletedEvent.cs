/*
 * Messenger message that carries the integer ids of deleted work orders inside collection update
 * args.
 */
using MvvmCross.Plugin.Messenger;


namespace VelnoVel.Mobile.WorkManager.Events
{
    public class WorkOrdersDeletedEvent : MvxMessage
    {
        public WorkOrdersDeletedEvent(object sender, CollectionUpdatedEventArgs<int> args) : base(sender)
        {
            Args = args;
        }

        public CollectionUpdatedEventArgs<int> Args { get; }
    }
}
