/*
 * Messenger message that carries a SharedDocument from a shared document lookup, inside an args
 * object whose Document can still be reassigned.
 */
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class SharedDocumentsLookupEvent : MvxMessage
    {
        public SharedDocumentsLookupEventArgs Args { get; }

        public SharedDocumentsLookupEvent(object sender, SharedDocumentsLookupEventArgs args) : base(sender)
        {
            Args = args;
        }
    }
    
    public class SharedDocumentsLookupEventArgs
    {
        public SharedDocumentsLookupEventArgs(SharedDocument document)
        {
            Document = document;
        }

        public SharedDocument Document { get; set; }
    }
}
