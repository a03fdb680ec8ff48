/*
 * Declares the storage operations for merging downtime records downloaded from a server into local
 * data, keyed by a user profile connection id. The synchronous members take an IDbConnection
 * supplied by the caller. The two async members take none and return a Notification.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface ISyncWorkOrderDowntimeDownloadsRepository
    {
        /// <summary>
        /// Maps each long server work order id to a WorkOrderMobileIds value. That type is nested
        /// in the SyncWorkOrderDowntimeDownloadsRepository class, so the interface depends on that
        /// class.
        /// </summary>
        Dictionary<long, SyncWorkOrderDowntimeDownloadsRepository.WorkOrderMobileIds> FetchWorkOrderIds(IDbConnection connection, int userProfileConnectionId, List<long> serverWorkOrderIds);

        Task<Notification> RemoveServerDeletedWorkOrderDowntimesAsync(int userProfileConnectionId, IEnumerable<long> serverIds);

        Task<Notification> SaveDownloadedWorkOrderDowntimesAsync(int userProfileConnectionId, List<WorkOrderDowntime> downloadedWorkOrderDowntimes, Dictionary<long, ServerWorkOrderDowntimeData> serverIdsByServerWorkOrderDowntimeId);

        void InsertDownloadedDowntimes(IDbConnection connection, List<WorkOrderDowntime> downloadedDowntime);
        /// <summary>
        /// Returns a dictionary with long keys, matching the long server ids passed in, and int
        /// values.
        /// </summary>
        Dictionary<long, int> FetchExistingDowntimesIds(IDbConnection connection, int userProfileConnectionId, List<long> serverIds);

        void UpdateDownloadedDowntimes(IDbConnection connection, int userProfileConnectionId, List<WorkOrderDowntime> downloadedDowntimes);
    }

}
