/*
 * Options for saving a user profile connection; by default it logs in, does not become the active
 * connection, and is marked as neither an updated profile nor an initial sync. All values are
 * fixed at construction.
 */
namespace VelnoVel.Mobile.WorkManager.Commands
{
    using Models;

    public class SaveUserProfileCommandContext
    {
        public SaveUserProfileCommandContext(UserProfileConnection userProfileConnection, bool makeThisMyActiveConnection = false, bool login = true, bool profileUpdated = false, bool initialSync = false)
        {
            UserProfileConnection = userProfileConnection;
            MakeThisMyActiveConnection = makeThisMyActiveConnection;
            Login = login;
            ProfileUpdated = profileUpdated;
            InitialSync = initialSync;
        }

        public bool Login { get; }

        public bool MakeThisMyActiveConnection { get; }

        public UserProfileConnection UserProfileConnection { get; }

        public bool ProfileUpdated { get; }

        public bool InitialSync { get; }
    }
}
