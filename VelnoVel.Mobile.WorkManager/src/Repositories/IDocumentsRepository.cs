/*
 * Declares local storage for work order documents, shared documents and their content streams,
 * plus document launch state and offline document changes. Work order documents are found by an
 * int local id or by their work order. Shared documents are found by a user profile connection id
 * plus a long server id. Several operations come in two shapes. One is an async form that returns
 * a Notification. The other runs on a caller's IDbConnection, fills a passed-in Notification and
 * returns a bool.
 */
using System.Collections.Generic;
using System.IO;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Models;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface IDocumentsRepository
    {
        Task<Notification> ConfirmWorkDocumentUploadAsync(IDbConnection connection, WorkOrderChangeLogEntry entry);

        Task<WorkOrderDocument> CopyWorkOrderDocumentAsync(int documentId, string filename, Notification results);

        Task<IFile> CreateTemporaryFileAsync();

        // spec: share to workorder save
        Task<WorkOrderDocument> CreateWorkOrderDocumentAsync(WorkOrder workOrder, string fileNameWithExtension, Stream content, Notification results, bool withChangeLog = true);

        /// <summary>
        /// Addresses a shared document by connection and long server id, unlike
        /// FetchSharedDocumentContentAsync, which takes an int id.
        /// </summary>
        Task<Notification> DeleteSharedDocumentByServerIdAsync(int userProfileConnectionId, long serverDocumentId);

        Task<Notification> DeleteWorkOrderDocumentAsync(int id, bool serverDelete);
        Task<bool> DeleteWorkOrderDocumentFromStoreAsync(IDbConnection connection, WorkOrderDocument document, Notification results);


        /// <summary>
        /// Takes the server ids as one list, so versions for many shared documents come back from a
        /// single synchronous call.
        /// </summary>
        List<SharedDocumentVersions> FetchDocumentVersionsForServerIds(int userProfileConnectionId, List<long> serverIds, Notification results);


        Task<SharedDocument> FetchSharedDocumentByServerIdAsync(int userProfileConnectionId, long serverDocumentId, Notification results);

        Task<DocumentContent> FetchSharedDocumentContentAsync(int userProfileConnectionId, int id, Notification results);

        // spec: share from workorder search
        Task<IList<SharedDocument>> FetchSharedDocumentsAsync(int userProfileConnectionId, string searchText, Notification results);

        Task<WorkOrderDocument> FetchWorkOrderDocumentAsync(int id, Notification results);

        Task<DocumentContent> FetchWorkOrderDocumentContentAsync(int id, Notification results);

        WorkOrderDocumentLaunchState FetchWorkOrderDocumentLaunchState(Notification results);

        /// <summary>
        /// Runs on the caller's connection and needs includeDocumentsPendingDelete spelled out; the
        /// async form below takes no connection and defaults that flag to true.
        /// </summary>
        List<WorkOrderDocument> FetchWorkOrderDocuments(IDbConnection connection, int workOrderId, bool includeDocumentsPendingDelete);

        Task<List<WorkOrderDocument>> FetchWorkOrderDocumentsAsync(int workOrderId, Notification results, bool includeDocumentsPendingDelete = true);


        Task<Notification> SaveOfflineWorkOrderDocumentAsync(int userProfileConnectionId, WorkOrderDocument document, bool withChangeLog);

        Task<Notification> SaveSharedDocumentAsync(int userProfileConnectionId, SharedDocument document);
        Task<Notification> SaveSharedDocumentContentAsync(int userProfileConnectionId, int id, Stream content);
        /// <summary>
        /// withChangeLog defaults to true, so omitting it passes true. The connection overload
        /// below has no defaults and returns a bool instead of a Notification.
        /// </summary>
        Task<Notification> SaveWorkOrderDocumentContentAsync(WorkOrderDocument document, Stream content, bool serverUpdate, bool withChangeLog = true);
        Task<bool> SaveWorkOrderDocumentContentAsync(IDbConnection connection, WorkOrderDocument document, Stream content, Notification results, bool serverUpdate, bool withChangeLog);
        Task<Notification> SaveWorkOrderDocumentLaunchStateAsync(WorkOrderDocumentLaunchState documentState);
        Task<Notification> SetDocumentServerIdAsync(int documentId, long serverId);
        /// <summary>
        /// Undo is driven by a change log entry rather than by a document id.
        /// </summary>
        Task<Notification> UndoOfflineWorkOrderDocumentChangesAsync(WorkOrderChangeLogEntry changeLogEntry);
        bool SaveOfflineWorkOrderDocument(IDbConnection connection, int userProfileConnectionId, WorkOrderDocument document, Notification results, bool withChangeLog);
    }
}
