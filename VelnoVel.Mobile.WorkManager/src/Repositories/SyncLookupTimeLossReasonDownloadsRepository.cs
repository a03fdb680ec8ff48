/*
 * Persists and deletes TimeLossReason lookup records for a user profile connection. It delegates
 * to the generic lookup-download base, passing either the downloaded LookupTimeLossReason list or
 * one server id, along with a purpose text. Nothing is kept between calls.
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
    public class SyncLookupTimeLossReasonDownloadsRepository
        : SyncLookupDownloadRepositoryBase<LookupTimeLossReason, TimeLossReason>, ISyncTimeLossReasonDownloadsRepository
    {
        public SyncLookupTimeLossReasonDownloadsRepository(IDbStore dbStore, IOfflineCache cache)
            : base(dbStore, cache)
        {
        }

        public async Task<Notification> DeleteTimeLossReasonByServerIdAsync(
            int userProfileConnectionId, long serverTimeLossReasonId)
        {
            // The id is the server's long id, not a local key. It is forwarded together with the
            // connection id.
            return await DeleteRecordByServerIdAsync(userProfileConnectionId, serverTimeLossReasonId,
                "Time Loss Reasons Repository: Deleting Time Loss Reasons");
        }

        public async Task<Notification> SaveDownloadedTimeLossReasonsAsync(
            int userProfileConnectionId, List<LookupTimeLossReason> timeLossReasons)
        {
            // Two literals are concatenated into one format string before the count is inserted.
            // With five items, the text ends in "Bulk Saving 5 Time Loss Reasons". A null list
            // throws at Count.
            var purpose = String.Format(
                "Time Loss Reasons Repository: Bulk Saving {0} " +
                "Time Loss Reasons", timeLossReasons.Count);
            return await SaveDownloadedLookupRecordsAsync(userProfileConnectionId, timeLossReasons, purpose);
        }
    }
}
