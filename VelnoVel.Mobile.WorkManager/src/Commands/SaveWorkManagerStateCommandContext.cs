/*
 * Carries the user profile, its connection and the work manager profile for saving work manager
 * state. ResolveWorkManagerStateContext has the same shape with all three values null, so code
 * receiving it must handle null profiles.
 */
namespace VelnoVel.Mobile.WorkManager.Commands
{
    using Models;

    public class ResolveWorkManagerStateContext : SaveWorkManagerStateContext
    {
        public ResolveWorkManagerStateContext() : base(null, null, null)
        {
        }
    }

    public class SaveWorkManagerStateContext
    {
        public SaveWorkManagerStateContext(UserProfile userProfile, UserProfileConnection userProfileConnection,
            WorkManagerProfile workManagerProfile)
        {
            UserProfile = userProfile;
            UserProfileConnection = userProfileConnection;
            WorkManagerProfile = workManagerProfile;
        }

        public UserProfile UserProfile { get; }
        public UserProfileConnection UserProfileConnection { get; }
        public WorkManagerProfile WorkManagerProfile { get; }
    }
}
