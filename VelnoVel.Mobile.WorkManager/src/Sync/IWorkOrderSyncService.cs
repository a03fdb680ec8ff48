/*
 * Declares the two directions of work-order sync: sending offline changes as a list of packages,
 * with a flag for whether documents go too, and pulling server changes. Both accept a cancellation
 * token and report progress into the shared ISyncResult.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Sync
{
    public interface IWorkOrderSyncService
    {
        Task SyncOfflineChangesAsync(IList<WorkOrderSyncPackage> workOrderSyncPackages, bool syncDocuments, CancellationToken cancellationToken, ISyncResult syncResult, IOperationContext<WorkManagerContext> context);
        Task SyncServerChangesAsync(CancellationToken cancellationToken, ISyncResult syncResult, IOperationContext<WorkManagerContext> context);
    }
}
