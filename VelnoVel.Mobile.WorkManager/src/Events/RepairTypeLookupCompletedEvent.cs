/*
 * Messenger message that hands a repair type lookup result to subscribers as
 * LookupCompletedEventArgs of LookupRepairType.
 */
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class RepairTypeLookupCompletedEvent : MvxMessage
    {
        public LookupCompletedEventArgs<LookupRepairType> Args { get; }
        
        public RepairTypeLookupCompletedEvent(object sender, LookupCompletedEventArgs<LookupRepairType> args) : base(sender)
        {
            Args = args;
        }
    }
}
