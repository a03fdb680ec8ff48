/*
 * Keeps the active user profile, its connection and its work manager profile together as shared
 * state. All three are null until Save runs, and IsValid is true only once a Save has set them.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager
{
    public class WorkManagerStateBundle : IWorkManagerStateBundle
    {
        public UserProfile ActiveUserProfile { get; private set; }

        public UserProfileConnection ActiveUserProfileConnection { get; private set; }

        public WorkManagerProfile WorkManagerProfile { get; private set; }

        public void Save(UserProfile userProfile, UserProfileConnection userProfileConnection, WorkManagerProfile workManagerProfile)
        {
            // All three arguments are checked before any property is assigned, so a failing check
            // leaves the previous state in place.
            Check.ArgumentNotNull(userProfile, nameof(userProfile));
            Check.ArgumentNotNull(userProfileConnection, nameof(userProfileConnection));
            Check.ArgumentNotNull(workManagerProfile, nameof(workManagerProfile));

            ActiveUserProfile = userProfile;
            ActiveUserProfileConnection = userProfileConnection;
            WorkManagerProfile = workManagerProfile;
        }

        public bool IsValid()
        {
            return ActiveUserProfile != null && ActiveUserProfileConnection != null && WorkManagerProfile != null;
        }
    }
}
