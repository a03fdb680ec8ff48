/*
 * Declares storage for user profile connections: fetch by id, by profile or all of them, plus save
 * and delete. Reads fill a supplied Notification, while writes return one.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface IUserProfileConnectionsRepository
    {
        Task<Notification> DeleteUserProfileConnectionAsync(int userProfileConnectionId);
        /// <summary>
        /// Blocking counterpart of the async fetch below, with the same arguments.
        /// </summary>
        UserProfileConnection FetchUserProfileConnection(int userProfileConnectionId, Notification results);
        Task<UserProfileConnection> FetchUserProfileConnectionAsync(int userProfileConnectionId, Notification results);
        Task<List<UserProfileConnection>> FetchUserProfileConnectionsAsync(int userProfileId, Notification results);
        /// <summary>
        /// Overload without a profile id; its argument list is the one above minus userProfileId.
        /// </summary>
        Task<List<UserProfileConnection>> FetchUserProfileConnectionsAsync(Notification results);
        Task<Notification> SaveUserProfileConnectionAsync(UserProfileConnection userProfileConnection);
    }
}
