/*
 * Messenger message that carries the integer id of a deleted user profile connection.
 */
using MvvmCross.Plugin.Messenger;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class UserProfileConnectionDeletedEvent : MvxMessage
    {
        public int UserProfileConnectionId { get; }

        public UserProfileConnectionDeletedEvent(object sender, int userProfileConnectionId) : base(sender)
        {
            UserProfileConnectionId = userProfileConnectionId;
        }
    }
}
