/*
 * Declares a download manager that starts a download from a WorkOrderDocument, but cancels and
 * reports progress by an int offline-store document id.
 */
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Tasks
{
    public interface IDocumentDownloadManager
    {
        void CancelDownload(int offlineStoreDocumentId);

        void StartDownload(WorkOrderDocument document, IOperationContext<WorkManagerContext> context);

        DocumentDownloadTaskProgress GetDownloadProgress(int offlineStoreDocumentId);
    }
}
