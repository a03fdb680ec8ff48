/*
 * Saves and deletes FailureType lookup records for a user profile connection. The work is passed
 * through to the generic lookup-download base, which gets the downloaded LookupFailureType list or
 * a server id, plus a text that names the operation. The class adds no state and no logic of its
 * own.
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
    public class SyncLookupFailureTypeDownloadsRepository
        : SyncLookupDownloadRepositoryBase<LookupFailureType, FailureType>, ISyncFailureTypeDownloadsRepository
    {
        public SyncLookupFailureTypeDownloadsRepository(IDbStore dbStore, IOfflineCache cache)
            : base(dbStore, cache)
        {
        }

        /// <summary>
        /// Forwards the connection id and the server id, unchanged, to the base delete, and awaits
        /// its Notification.
        /// </summary>
        public async Task<Notification> DeleteFailureTypeByServerIdAsync(
            int userProfileConnectionId, long serverFailureTypeId)
        {
            return await DeleteRecordByServerIdAsync(userProfileConnectionId, serverFailureTypeId,
                "Failure Types Repository: Deleting Failure Types");
        }

        public async Task<Notification> SaveDownloadedFailureTypesAsync(
            int userProfileConnectionId, List<LookupFailureType> failureTypes)
        {
            // failureTypes.Count is read before anything is saved, so a null list fails here. For
            // three items, the purpose reads "Bulk Saving 3 FailureTypes".
            var purpose = String.Format(
                "Failure Types Repository: Bulk Saving {0} FailureTypes", failureTypes.Count);
            return await SaveDownloadedLookupRecordsAsync(userProfileConnectionId, failureTypes, purpose);
        }
    }
}
