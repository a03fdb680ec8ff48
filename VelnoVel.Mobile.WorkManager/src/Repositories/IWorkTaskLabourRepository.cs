/*
 * Declares storage for work task labour items: reads by work order, offline saves, undo of offline
 * changes, and confirmation of uploads.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Plugins.Storage;

using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface IWorkTaskLabourRepository
    {
        /// <summary>
        /// Here userProfileConnectionId comes before the connection argument, unlike
        /// ConfirmWorkOrderUpload, where the connection comes first.
        /// </summary>
        Notification ConfirmLabourItemUpload(int userProfileConnectionId, IDbConnection connection, WorkOrderChangeLogEntry entry, WorkTaskLabour uploadedLabourRecord);
        /// <summary>
        /// Synchronous counterpart of FetchWorkTaskLabourByWorkOrderAsync, run on the given
        /// connection.
        /// </summary>
        List<WorkTaskLabour> FetchWorkTaskLabourByWorkOrder(IDbConnection connection, int workOrderId, Notification results);
        Task<List<WorkTaskLabour>> FetchWorkTaskLabourByWorkOrderAsync(int workOrderId, Notification results);

        Task<Notification> SaveLabourItemOfflineChangeAsync(int userProfileConnectionId, WorkTaskLabour workTaskLabourItem);
        Task<Notification> UndoOfflineWorkTaskLabourChangesAsync(int userProfileConnectionId, WorkOrderChangeLogEntry changeLogEntry);
    }
}
