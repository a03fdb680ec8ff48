/*
 * Declares staff member lookups for one user profile connection: an async list fetch, and a search
 * for the local id matching a server id.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface IStaffMemberRepository
    {
        Task<List<LookupStaffMember>> FetchLookupStaffMembersAsync(int userProfileConnectionId, Notification results);
        /// <summary>
        /// Returns a nullable int directly rather than a Task.
        /// </summary>
        int? FindStaffMemberIdForServerIdAsync(int userProfileConnectionId, long serverId);
    }
}
