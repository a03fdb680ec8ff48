/*
 * Declares storage for user profiles. Reads return a single profile, and there is also a check for
 * whether any profiles exist and a setter for the last active connection id.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface IUserProfilesRepository
    {
        UserProfile FetchSingleUserProfile(Notification results);
        Task<UserProfile> FetchSingleUserProfileAsync(Notification results);
        Task<bool> HasAnyUserProfilesAsync();
        Task<Notification> SaveUserProfileAsync(UserProfile userProfile);
        Task<Notification> SetLastActiveConnectionIdAsync(int profileId, int connectionId);
    }
}
