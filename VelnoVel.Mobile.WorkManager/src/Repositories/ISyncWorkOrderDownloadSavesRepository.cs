/*
 * Writes downloaded work orders on a caller's IDbConnection. It fetches existing
 * WorkOrderDownloadData for given server ids within one user profile connection, and inserts or
 * updates lists of downloaded work orders.
 */
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface ISyncWorkOrderDownloadSavesRepository
    {
        void InsertDownloadedWorkOrders(IDbConnection connection, List<WorkOrder> downloadedWorkOrders);

        void UpdateDownloadedWorkOrders(IDbConnection connection, List<WorkOrder> downloadedWorkOrders);

        List<WorkOrderDownloadData> FetchExistingDownloadWorkOrders(IDbConnection connection, int userProfileConnectionId, IEnumerable<long> serverIds);
    }
}
