/*
 * Declares the upload side of sync for one user profile connection. It fetches work order sync
 * packages. It confirms an upload with its change log entry, package and a removeWorkOrder flag,
 * or fails it with an error text.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface ISyncRepositoryMediator
    {
        Task<Notification> ConfirmUploadAsync(int userProfileConnectionId, WorkOrderChangeLogEntry entry, WorkOrderSyncPackage syncPackage, bool removeWorkOrder);

        Task<Notification> FailUploadAsync(int userProfileConnectionId, WorkOrderChangeLogEntry entry, string error);

        Task<List<WorkOrderSyncPackage>> FetchWorkOrderSyncPackagesAsync(int userProfileConnectionId, Notification results);
    }
}
