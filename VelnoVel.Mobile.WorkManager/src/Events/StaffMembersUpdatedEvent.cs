/*
 * Messenger message that reports changed staff members, carried in a CollectionUpdatedEventArgs of
 * StaffMember.
 */
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class StaffMembersUpdatedEvent : MvxMessage
    {
        public StaffMembersUpdatedEvent(object sender, CollectionUpdatedEventArgs<StaffMember> args) : base(sender)
        {
            Args = args;
        }

        public CollectionUpdatedEventArgs<StaffMember> Args { get; }
    }
}
