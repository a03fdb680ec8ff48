/*
 * Holds the active user profile, the active connection and the work manager profile; all three are
 * read-only here and are passed together to Save, and IsValid tells whether the bundle can be
 * used.
 */
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager
{
    public interface IWorkManagerStateBundle
    {
        UserProfile ActiveUserProfile { get; }
        
        UserProfileConnection ActiveUserProfileConnection { get; }

        WorkManagerProfile WorkManagerProfile { get; }

        void Save(UserProfile userProfile, UserProfileConnection userProfileConnection, WorkManagerProfile profile);

        bool IsValid();
    }
}
