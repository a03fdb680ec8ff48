/*
 * Keeps downloaded RepairType lookup data in local storage for a user profile connection. It is a
 * thin wrapper over the generic lookup-download base: the save passes the whole LookupRepairType
 * list in one bulk call, and the delete passes a single server id. Both pass a text that describes
 * the operation.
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
    public class SyncLookupRepairTypeDownloadsRepository
        : SyncLookupDownloadRepositoryBase<LookupRepairType, RepairType>, ISyncRepairTypeDownloadsRepository
    {
        public SyncLookupRepairTypeDownloadsRepository(IDbStore dbStore, IOfflineCache cache)
            : base(dbStore, cache)
        {
        }

        /// <summary>
        /// The delete needs only the server id and the connection. Which stored record it matches
        /// is decided by the base method.
        /// </summary>
        public async Task<Notification> DeleteRepairTypeByServerIdAsync(int userProfileConnectionId, long serverRepairTypeId)
        {
            return await DeleteRecordByServerIdAsync(userProfileConnectionId, serverRepairTypeId,
                "Failure Types Repository: Deleting Failure Types");
        }

        public async Task<Notification> SaveDownloadedRepairTypesAsync(
            int userProfileConnectionId, List<LookupRepairType> repairTypes)
        {
            // A null repairTypes list throws a NullReferenceException here, before the base save
            // is called.
            var purpose = String.Format(
                "Failure Types Repository: Bulk Saving {0} RepairTypes", repairTypes.Count);
            return await SaveDownloadedLookupRecordsAsync(userProfileConnectionId, repairTypes, purpose);
        }
    }
}
