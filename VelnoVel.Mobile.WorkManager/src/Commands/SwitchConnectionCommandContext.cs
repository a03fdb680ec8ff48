/*
 * Identifies which user profile is switching and the id of the connection to switch to; both ids
 * are fixed at construction.
 */
namespace VelnoVel.Mobile.WorkManager.Commands
{
    public class SwitchConnectionCommandContext
    {
        public SwitchConnectionCommandContext(int userProfileId, int targetUserProfileConnectionId)
        {
            UserProfileId = userProfileId;
            TargetUserProfileConnectionId = targetUserProfileConnectionId;
        }

        public int TargetUserProfileConnectionId { get; }
        public int UserProfileId { get; }
    }
}
