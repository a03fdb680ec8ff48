/*
 * Messenger message that passes a sync result to subscribers, wrapped in a payload whose Result
 * can be reassigned after it is built.
 */
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.Sync;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class SyncProgressEvent : MvxMessage
    {
        public SyncProgressPayload Args { get; }

        public SyncProgressEvent(object sender, SyncProgressPayload args) : base(sender)
        {
            Args = args;
        }
    }

    public class SyncProgressPayload
    {
        public SyncProgressPayload(ISyncResult result)
        {
            Result = result;
        }

        public ISyncResult Result { get; set; }
    }
}
