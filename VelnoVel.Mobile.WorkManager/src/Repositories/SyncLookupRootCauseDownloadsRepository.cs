/*
 * Stores and removes RootCause lookup records that were downloaded for a user profile connection.
 * Both operations go straight to the shared lookup-download base: a bulk save of the
 * LookupRootCause list, and a delete by the record's long server id. Each call carries a
 * descriptive text, and the Notification the base returns is passed back.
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
    public class SyncLookupRootCauseDownloadsRepository
        : SyncLookupDownloadRepositoryBase<LookupRootCause, RootCause>, ISyncRootCauseDownloadsRepository
    {
        public SyncLookupRootCauseDownloadsRepository(IDbStore dbStore, IOfflineCache cache)
            : base(dbStore, cache)
        {
        }

        public async Task<Notification> DeleteRootCauseByServerIdAsync(int userProfileConnectionId, long serverRootCauseId)
        {
            return await DeleteRecordByServerIdAsync(userProfileConnectionId, serverRootCauseId,
                "Failure Types Repository: Deleting Failure Types");
        }

        /// <summary>
        /// The list goes to the base in a single call, with no per-item filtering or checks here.
        /// </summary>
        public async Task<Notification> SaveDownloadedRootCausesAsync(
            int userProfileConnectionId, List<LookupRootCause> rootCauses)
        {
            // Reading Count here means a null list fails before any storage work. Zero items still
            // gives a valid purpose text.
            var purpose = String.Format(
                "Failure Types Repository: Bulk Saving {0} RootCauses", rootCauses.Count);
            return await SaveDownloadedLookupRecordsAsync(userProfileConnectionId, rootCauses, purpose);
        }
    }
}
