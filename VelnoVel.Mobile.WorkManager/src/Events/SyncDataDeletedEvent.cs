/*
 * Messenger message sent when sync data is deleted. It carries the user profile connection ids
 * from both sides of a switch.
 */
using MvvmCross.Plugin.Messenger;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class SyncDataDeletedEvent : MvxMessage
    {
        public SyncDataDeletedEventArgs Args { get; }

        public SyncDataDeletedEvent(object sender, SyncDataDeletedEventArgs args) : base(sender)
        {
            Args = args;
        }
    }

    /// <summary>
    /// Holds the connection ids before and after the switch.
    /// </summary>
    public class SyncDataDeletedEventArgs
    {
        /// <summary>
        /// Takes the old id first and the new id second. Both are plain ints, so passing them in
        /// the wrong order still compiles.
        /// </summary>
        public SyncDataDeletedEventArgs(int oldUserProfileConnectionId, int newUserProfileConnectionId)
        {
            OldUserProfileConnectionId = oldUserProfileConnectionId;
            NewUserProfileConnectionId = newUserProfileConnectionId;
        }

        public int NewUserProfileConnectionId { get; }

        public int OldUserProfileConnectionId { get; }
    }
}
