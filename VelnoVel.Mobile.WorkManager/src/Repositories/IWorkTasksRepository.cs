/*
 * Declares storage for work tasks: fetch by work order with optional cache use, single and list
 * offline saves, starting a task, undo of offline changes, and upload confirmation.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface IWorkTasksRepository
    {
        /// <summary>
        /// Takes only the connection and the change log entry, with no uploaded record, unlike the
        /// downtime and spare confirmations.
        /// </summary>
        Notification ConfirmUpload(IDbConnection connection, WorkOrderChangeLogEntry entry);
        List<WorkTask> FetchTasks(IDbConnection connection, int workOrderId, Notification results, bool useCache = true);
        Task<List<WorkTask>> FetchTasksAsync(int workOrderId, Notification results, bool useCache = true);
        Task<Notification> SaveOfflineTaskAsync(WorkTask task);
        Task<Notification> SaveOfflineTasksAsync(List<WorkTask> tasks);
        /// <summary>
        /// Takes a Notification to fill and also returns one.
        /// </summary>
        Task<Notification> StartWorkTaskAsync(int workOrderId, int workTaskId, string reason, int? preconfiguredReasonId, BarcodeInputMethodType? barcodeInputMethod, Notification results);
        Task<Notification> UndoOfflineTaskChangesAsync(int userProfileConnectionId, WorkOrderChangeLogEntry changeLogEntry);
    }
}
