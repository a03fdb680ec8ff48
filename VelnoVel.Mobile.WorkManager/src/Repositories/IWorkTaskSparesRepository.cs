/*
 * Declares storage for work task spares. It covers reads by one id, by several ids, by parent id
 * or by work order, offline save and delete, undo from a change log entry, and confirmation of
 * uploaded saves and deletes.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface IWorkTaskSparesRepository
    {
        Task<WorkTaskSpare> FetchWorkTaskSpareByIdAsync(int id, Notification results);
        /// <summary>
        /// The parameter is named id even though it is a list of several ids.
        /// </summary>
        Task<List<WorkTaskSpare>> FetchWorkTaskSparesByIdsAsync(List<int> id, Notification results);
        Task<List<WorkTaskSpare>> FetchWorkTaskSparesByParentIdAsync(int parentId, Notification results);
        Task<List<WorkTaskSpare>> FetchWorkTaskSparesByWorkOrderIdAsync(int workOrderId, Notification results);
        Task<Notification> SaveWorkTaskSpareOfflineChangeAsync(WorkTaskSpare workTaskSpare);
        /// <summary>
        /// Synchronous counterpart of FetchWorkTaskSparesByWorkOrderIdAsync, run on a
        /// caller-supplied connection.
        /// </summary>
        List<WorkTaskSpare> FetchWorkTaskSparesByWorkOrderId(IDbConnection connection, int workOrderId, Notification results);
        /// <summary>
        /// The save and delete confirmations take identical arguments, so the method chosen tells
        /// which kind of change is confirmed.
        /// </summary>
        Notification ConfirmSpareSaveUpload(IDbConnection connection, WorkOrderChangeLogEntry entry, WorkTaskSpare uploadedSpareRecord);
        Notification ConfirmSpareDeleteUpload(IDbConnection connection, WorkOrderChangeLogEntry entry, WorkTaskSpare uploadedSpareRecord);
        Task<Notification> DeleteWorkTaskSpareAsync(WorkTaskSpare workTaskSpare);
        Task<Notification> UndoOfflineWorkTaskSparesChangesAsync(int userProfileConnectionId, WorkOrderChangeLogEntry changeLogEntry);
    }
}
