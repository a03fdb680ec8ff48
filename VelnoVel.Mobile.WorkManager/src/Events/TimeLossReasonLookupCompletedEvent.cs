/*
 * Messenger message that hands a time loss reason lookup result to subscribers as
 * LookupCompletedEventArgs of LookupTimeLossReason.
 */
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class TimeLossReasonLookupCompletedEvent : MvxMessage
    {
        public LookupCompletedEventArgs<LookupTimeLossReason> Args { get; }

        public TimeLossReasonLookupCompletedEvent(object sender, LookupCompletedEventArgs<LookupTimeLossReason> args) : base(sender)
        {
            Args = args;
        }
    }
}
