/*
 * MvvmCross messenger message that passes one LookupFailure, wrapped in LookupCompletedEventArgs,
 * from the sender to its subscribers.
 */
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class FailureLookupCompletedEvent : MvxMessage
    {
        public FailureLookupCompletedEvent(object sender, LookupCompletedEventArgs<LookupFailure> args): base(sender)
        {
            Args = args;
        }

        public LookupCompletedEventArgs<LookupFailure> Args { get; }
    }
}
