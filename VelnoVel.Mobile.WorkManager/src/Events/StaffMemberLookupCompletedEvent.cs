/*
 * Messenger message that hands a staff member lookup result to subscribers as
 * LookupCompletedEventArgs of LookupStaffMember.
 */
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class StaffMemberLookupCompletedEvent : MvxMessage
    {
        public LookupCompletedEventArgs<LookupStaffMember> Args { get; }

        public StaffMemberLookupCompletedEvent(object sender, LookupCompletedEventArgs<LookupStaffMember> args) : base(sender)
        {
            Args = args;
        }
    }
}
