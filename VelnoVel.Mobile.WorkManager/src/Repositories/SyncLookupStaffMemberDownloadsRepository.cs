/*
 * Saves and deletes StaffMember lookup records for a user profile connection through the shared
 * lookup-download base. This is the only repository in this folder that overrides the merge hook.
 * Because of that override, the values of a downloaded LookupStaffMember reach a StaffMember
 * reference record through StaffMember.MergeFromLookup, not through the base behaviour.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Cache;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public class SyncLookupStaffMemberDownloadsRepository
        : SyncLookupDownloadRepositoryBase<LookupStaffMember, StaffMember>, ISyncStaffMemberDownloadsRepository
    {
        public SyncLookupStaffMemberDownloadsRepository(IDbStore dbStore, IOfflineCache cache)
            : base(dbStore, cache)
        {
        }

        public async Task<Notification> DeleteStaffMemberByServerIdAsync(
            int userProfileConnectionId, long serverStaffMemberId)
        {
            // Returns the base delete's Notification for this connection and server id.
            return await DeleteRecordByServerIdAsync(userProfileConnectionId, serverStaffMemberId,
                "Failure Types Repository: Deleting Failure Types");
        }

        public async Task<Notification> SaveDownloadedStaffMembersAsync(
            int userProfileConnectionId, List<LookupStaffMember> staffMembers)
        {
            // The two literals are joined into one format string, so {0} still takes the list
            // count. A null list throws here.
            var purpose = String.Format(
                "Sync Lookup StaffMember Downloads Repository: " +
                "Bulk Saving {0} StaffMembers", staffMembers.Count);
            return await SaveDownloadedLookupRecordsAsync(userProfileConnectionId, staffMembers, purpose);
        }

        /// <summary>
        /// The signature shows the base's type arguments: StaffMember is the stored reference
        /// record and LookupStaffMember is the downloaded one. All of the merge logic lives in
        /// StaffMember.MergeFromLookup.
        /// </summary>
        protected override void MergeReferenceFromLookup(StaffMember referenceRecord, LookupStaffMember lookupRecord)
        {
            referenceRecord.MergeFromLookup(lookupRecord);
        }
    }
}
