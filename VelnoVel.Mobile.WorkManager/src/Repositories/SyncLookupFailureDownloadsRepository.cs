/*
 * Saves and deletes Failure lookup records for one user profile connection by handing each call to
 * the shared lookup-download base class. Each call adds a text that describes the operation. The
 * first type argument, LookupFailure, is the downloaded record type that the save method accepts.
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
    public class SyncLookupFailureDownloadsRepository
        : SyncLookupDownloadRepositoryBase<LookupFailure, Failure>, ISyncFailureDownloadsRepository
    {
        public SyncLookupFailureDownloadsRepository(IDbStore dbStore, IOfflineCache cache)
            : base(dbStore, cache)
        {
        }

        /// <summary>
        /// A record is located by its long server id within the given user profile connection. The
        /// base call's Notification is returned as it is.
        /// </summary>
        public async Task<Notification> DeleteFailureByServerIdAsync(int userProfileConnectionId, long serverFailureId)
        {
            return await DeleteRecordByServerIdAsync(userProfileConnectionId, serverFailureId,
                "Failure Types Repository: Deleting Failure Types");
        }

        public async Task<Notification> SaveDownloadedFailuresAsync(
            int userProfileConnectionId, List<LookupFailure> failures)
        {
            // The count is read for the purpose text, so a null list throws here before the base
            // save runs. An empty list gives "Bulk Saving 0 Failures" and is still passed on.
            var purpose = String.Format(
                "Failure Types Repository: Bulk Saving {0} Failures", failures.Count);
            return await SaveDownloadedLookupRecordsAsync(userProfileConnectionId, failures, purpose);
        }
    }
}
