/*
 * Returns the active user profile, the active connection and the work manager profile after saving
 * state, all set once through the constructor; the notification data comes from the
 * ApplicationCommandResult base, whose parameterless constructor is used.
 */
namespace VelnoVel.Mobile.WorkManager.Commands
{
    using Models;

    public class SaveWorkManagerStateCommandResult : ApplicationCommandResult
    {
        public SaveWorkManagerStateCommandResult(UserProfile activeUserProfile,
            UserProfileConnection activeUserProfileConnection, WorkManagerProfile workManagerProfile)
        {
            ActiveUserProfile = activeUserProfile;
            ActiveUserProfileConnection = activeUserProfileConnection;
            WorkManagerProfile = workManagerProfile;
        }

        public UserProfile ActiveUserProfile { get; }

        public UserProfileConnection ActiveUserProfileConnection { get; }

        public WorkManagerProfile WorkManagerProfile { get; }
    }
}
