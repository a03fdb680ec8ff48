/*
 * Messenger message that hands a root cause lookup result to subscribers as
 * LookupCompletedEventArgs of LookupRootCause.
 */
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class RootCauseLookupCompletedEvent : MvxMessage
    {
        public LookupCompletedEventArgs<LookupRootCause> Args { get; }
        
        public RootCauseLookupCompletedEvent(object sender, LookupCompletedEventArgs<LookupRootCause> args) : base(sender)
        {
            Args = args;
        }
    }
}
