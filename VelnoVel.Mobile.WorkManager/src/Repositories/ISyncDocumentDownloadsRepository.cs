/*
 * Applies a document download to local storage. It removes documents by server id and saves
 * downloaded documents, given a map from each server document id to its server work order id.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface ISyncDocumentDownloadsRepository
    {
        Task<Notification> RemoveServerDeletedDocumentsAsync(int useProfileConnectionId, IEnumerable<long> serverIds);

        Task<Notification> SaveDownloadedDocumentsAsync(int userProfileConnectionId, List<WorkOrderDocument> downloadedDocuments, Dictionary<long, long> serverWorkOrderIdsByServerDocumentId);
    }
}
