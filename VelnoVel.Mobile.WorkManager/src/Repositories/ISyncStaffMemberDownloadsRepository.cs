/*
 * Applies staff member downloads per user profile connection: it deletes one staff member by
 * server id or saves a downloaded list, each call returning a Notification.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface ISyncStaffMemberDownloadsRepository
    {
        Task<Notification> DeleteStaffMemberByServerIdAsync(int userProfileConnectionId, long serverStaffMemberId);

        Task<Notification> SaveDownloadedStaffMembersAsync(int userProfileConnectionId, List<LookupStaffMember> staffMembers);
    }
}
