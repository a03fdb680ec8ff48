/*
 * Declares the upload of a new work order with its documents, returning an UploadResult rather
 * than a Notification.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Sync
{
    public interface IWorkOrderCreateSyncService
    {
        Task<UploadResult> InsertWorkOrder(WorkOrder workOrder, List<WorkOrderDocument> documents, IOperationContext<WorkManagerContext> context);
    }
}
