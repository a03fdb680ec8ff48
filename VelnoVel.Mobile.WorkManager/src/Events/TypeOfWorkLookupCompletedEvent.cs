/*
 * Messenger message that hands a type of work lookup result to subscribers as
 * LookupCompletedEventArgs of LookupTypeOfWork.
 */
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class TypeOfWorkLookupCompletedEvent : MvxMessage
    {
        public TypeOfWorkLookupCompletedEvent(object sender, LookupCompletedEventArgs<LookupTypeOfWork> args) : base(sender)
        {
            Args = args;
        }
        
        public LookupCompletedEventArgs<LookupTypeOfWork> Args { get; }
    }
}
