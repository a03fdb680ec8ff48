/*
 * Saves and fetches a WorkManagerProfile for one user profile connection. The fetch exists in
 * async and synchronous forms, and both take a Notification passed in by the caller.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface IProfilesRepository
    {
        Task<Notification> SaveProfileAsync(int userProfileConnectionId, WorkManagerProfile profile);

        Task<WorkManagerProfile> FetchProfileAsync(int userProfileConnectionId, Notification results);

        WorkManagerProfile FetchProfile(int userProfileConnectionId, Notification results);
    }
}
