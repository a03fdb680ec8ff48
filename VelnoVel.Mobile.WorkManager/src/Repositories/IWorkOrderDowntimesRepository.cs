/*
 * Declares local storage for work order downtimes: reads by work order or by id, offline saves and
 * deletes, undo of offline changes from a change log entry, and confirmation of uploads. Members
 * taking an IDbConnection run on a connection the caller supplies; the async members take none.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface IWorkOrderDowntimesRepository
    {
        /// <summary>
        /// The delete confirmation below takes the same three arguments, so the method chosen, not
        /// the arguments, tells a save from a delete.
        /// </summary>
        Notification ConfirmUpload(IDbConnection connection, WorkOrderChangeLogEntry entry, WorkOrderDowntime uploadedWorkOrderDowntimeRecord);

        Notification ConfirmWorkOrderDowntimeDeleteUpload(IDbConnection connection, WorkOrderChangeLogEntry entry, WorkOrderDowntime uploadedWorkOrderDowntimeRecord);
        /// <summary>
        /// Synchronous counterpart of FetchWorkOrderDowntimesAsync, run on the given connection.
        /// </summary>
        List<WorkOrderDowntime> FetchWorkOrderDowntimes(IDbConnection connection, int workOrderId, Notification results);

        Task<List<WorkOrderDowntime>> FetchWorkOrderDowntimesAsync(int workOrderId, Notification results);

        Task<Notification> SaveOfflineWorkOrderDowntimeAsync(WorkOrderDowntime workOrderDowntime);

        /// <summary>
        /// List counterpart of SaveOfflineWorkOrderDowntimeAsync above.
        /// </summary>
        Task<Notification> SaveOfflineWorkOrderDowntimesAsync(List<WorkOrderDowntime> workOrderDowntime);

        Task<Notification> UndoOfflineWorkOrderDowntimeChangesAsync(int userProfileConnectionId, WorkOrderChangeLogEntry changeLogEntry);
        Task<Notification> DeleteWorkOrderDowntimeAsync(WorkOrderDowntime workOrderDowntime);


        Task<WorkOrderDowntime> FetchWorkOrderDowntimeByIdAsync(int id, Notification results);

    }
}
