/*
 * MvvmCross messenger message that passes one LookupFailureType, wrapped in
 * LookupCompletedEventArgs, from the sender to its subscribers.
 */
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class FailureTypeLookupCompletedEvent : MvxMessage
    {
        public FailureTypeLookupCompletedEvent(object sender, LookupCompletedEventArgs<LookupFailureType> args): base(sender)
        {
            Args = args;
        }

        public LookupCompletedEventArgs<LookupFailureType> Args { get; }
    }
}
