/*
 * Saves and deletes TypeOfWork lookup records for a user profile connection by passing them to the
 * shared lookup-download base. A bulk save takes the downloaded LookupTypeOfWork list, and a
 * delete takes a single server id. Each call is labelled with a text naming the operation, and the
 * base's Notification is returned unchanged.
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
    public class SyncLookupTypeOfWorkDownloadsRepository
        : SyncLookupDownloadRepositoryBase<LookupTypeOfWork, TypeOfWork>, ISyncTypeOfWorkDownloadsRepository
    {
        public SyncLookupTypeOfWorkDownloadsRepository(IDbStore dbStore, IOfflineCache cache)
            : base(dbStore, cache)
        {
        }

        /// <summary>
        /// The delete is scoped by the connection id, so the same server id under another
        /// connection is a separate call.
        /// </summary>
        public async Task<Notification> DeleteTypeOfWorkByServerIdAsync(
            int userProfileConnectionId, long serverTypeOfWorkId)
        {
            return await DeleteRecordByServerIdAsync(userProfileConnectionId, serverTypeOfWorkId,
                "Types Of Work Repository: Deleting Type Of Work");
        }

        public async Task<Notification> SaveDownloadedTypesOfWorkAsync(
            int userProfileConnectionId, List<LookupTypeOfWork> typesOfWork)
        {
            // Count is read first, so a null typesOfWork list throws before the base save. An
            // empty list is still forwarded.
            var purpose = String.Format(
                "Types Of Work Repository: Bulk Saving {0} TypesOfWork", typesOfWork.Count);
            return await SaveDownloadedLookupRecordsAsync(userProfileConnectionId, typesOfWork, purpose);
        }
    }
}
