/*
 * Applies server-side document changes to the local work order document tables during sync.
 * Removal looks up the local documents named by the server ids. It deletes those with no
 * change-log entries and passes every fetched entry to the injected conflict handler. Saving
 * splits the downloaded documents into updates of rows already stored and inserts of new rows
 * attached to their local work orders. Both operations run inside RunRepositoryTaskAsync and wrap
 * their writes between SaveTransactionPoint and Release.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories.Builders;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public class SyncDocumentDownloadsRepository : SyncDownloadsRepositoryBase, ISyncDocumentDownloadsRepository
    {
        public SyncDocumentDownloadsRepository(IDbStore dbStore, ISyncRecordConflictHandlerForWorkOrderDocument conflictHandler)
            : base(dbStore)
        {
            _conflictHandler = conflictHandler;
        }

        /// <summary>
        /// The joined id list doubles as the emptiness check: with no server ids it is empty, and
        /// the method returns success without opening a repository task.
        /// </summary>
        public async Task<Notification> RemoveServerDeletedDocumentsAsync(int useProfileConnectionId, IEnumerable<long> serverIds)
        {
            var serverIdsFilter = string.Join(",", serverIds);
            if (string.IsNullOrEmpty(serverIdsFilter))
                return Notification.Success();

            return await RunRepositoryTaskAsync(
                connection =>
                {
                    var results = new Notification();
                    var deleteData = FetchDocumentDeleteData(connection, useProfileConnectionId, serverIdsFilter);

                    // The deletes and the conflict handling share one transaction point, so they
                    // are released together.
                    var transactionAtBeginningOfLoop = connection.SaveTransactionPoint();

                    // Only documents without change-log entries are deleted here. Documents with
                    // offline changes stay in place for the conflict handler to decide.
                    DeleteRecords(connection, "WorkOrderDocuments", deleteData.Where(x => x.Value.HasOfflineChanges == false).Select(x => x.Value.MobileId));
                    // This runs after the plain deletes and receives the whole dictionary, so
                    // entries already deleted also reach the conflict handler, with
                    // HasOfflineChanges false.
                    HandleDeletesWithOfflineChanges(connection, useProfileConnectionId, deleteData, results);
                    connection.Release(transactionAtBeginningOfLoop);

                    return results;
                },
                "Sync Document Downloads Repository: Removing server deleted Documents" );
        }

        /// <summary>
        /// serverWorkOrderIdsByServerDocumentId maps each new document's server id to its server
        /// work order id. Every new document must have an entry, and that work order must already
        /// exist locally. Otherwise the dictionary indexers in the loop throw KeyNotFoundException.
        /// </summary>
        public async Task<Notification> SaveDownloadedDocumentsAsync(int userProfileConnectionId, List<WorkOrderDocument> downloadedDocuments, Dictionary<long, long> serverWorkOrderIdsByServerDocumentId)
        {
            Check.ArgumentNotNull(downloadedDocuments);
            Check.ArgumentNotNull(serverWorkOrderIdsByServerDocumentId);
            // A document link is accepted only when it carries ServerStandardDocumentId; documents
            // of any other classification pass this check whatever that value is.
            Check.Assert<ArgumentException>(downloadedDocuments.All(x => x.Classification != DocumentClassification.DocumentLink || x.ServerStandardDocumentId != null), () => "A document link must always contain a standard StandardDocumentId value");
            Check.Assert<ArgumentException>(downloadedDocuments.All(x => x.ServerId.HasValue), () => "All downloaded documents must have a server id.");

            // Since every document has a server id, the joined list is empty only when
            // downloadedDocuments is empty, which returns an empty Notification.
            if (string.IsNullOrEmpty(String.Join(",", downloadedDocuments.Select(x => x.ServerId))))
                return new Notification();

            return await RunRepositoryTaskAsync(
                connection =>
                {
                    var newDocs = new List<WorkOrderDocument>();
                    var updatedDocs = new List<WorkOrderDocument>();
                    // Keyed by server document id; a download whose id is found here is an update
                    // of an existing local row, and any other is new.
                    var dataByDocServerId = FetchDocumentDataForDownload(userProfileConnectionId, connection, downloadedDocuments.Select(x => x.ServerId.Value));

                    var serverWorkOrderIdsFilter = string.Join(",", serverWorkOrderIdsByServerDocumentId.Select(x => x.Value));
                    var mobileWorkOrderIdsByServerWorkOrderId = FetchMobileIdsForServerIds(connection, userProfileConnectionId, "WorkOrders", serverWorkOrderIdsFilter);

                    foreach (var downloaded in downloadedDocuments)
                    {
                        DocumentDataForDownload docData;
                        if (dataByDocServerId.TryGetValue(downloaded.ServerId.Value, out docData))
                        {
                            updatedDocs.Add(downloaded);
                            // The local mobile id and classification replace the downloaded
                            // values, so an update keeps the local row's identity and
                            // classification.
                            downloaded.Id = docData.MobileDocumentId;
                            downloaded.Classification = docData.Classification;

                            //Document content has been changed on the server since it was last downloaded..
                            if (docData.ContentVersion != downloaded.ContentVersion)
                            {                               
                                Mxp.Logger.Debug($"Sync Document Downloads Repository: Newer content is on the server. MobileDocumentId = [{docData.MobileDocumentId}] User to manually download latest = [{docData.HasOfflineChanges}]");
                                // When versions differ, HasContent follows HasOfflineChanges.
                                // Example: local version 2 and server version 3 with no offline
                                // state gives HasContent false, so the content counts as not
                                // downloaded; with offline state it stays true.
                                downloaded.HasContent = docData.HasOfflineChanges;
                            }
                            else
                            {
                                downloaded.HasContent = docData.HasContent;
                            }
                        }
                        else
                        {
                            newDocs.Add(downloaded);
                            // A new document's local parent is found in two steps: server document
                            // id to server work order id, then server work order id to mobile work
                            // order id.
                            var serverWorkOrderId = serverWorkOrderIdsByServerDocumentId[downloaded.ServerId.Value];
                            downloaded.ParentId = mobileWorkOrderIdsByServerWorkOrderId[serverWorkOrderId];
                        }
                    }

                    // SQL is built before the transaction point is saved, so only the Execute
                    // calls and the error cleanup run inside it.
                    var newDocumentSqlResults = _sqlBuilder.CreateWorkOrderDocumentInsertStatements(newDocs);
                    var updatedDocumentSqlResults = _sqlBuilder.CreateWorkOrderDocumentUpdateStatements(updatedDocs);

                    var transactionAtBeginningOfLoop = connection.SaveTransactionPoint();
                    foreach (var sqlResult in newDocumentSqlResults)
                    {
                        connection.Execute(sqlResult.Statement, sqlResult.Parameters);
                    }

                    foreach (var sqlResult in updatedDocumentSqlResults)
                    {
                        connection.Execute(sqlResult.Statement, sqlResult.Parameters);
                    }

                    // Download-save errors are cleared only for updated documents, since new
                    // documents had no local id to log errors against.
                    ClearDocumentDownloadErrors(connection, updatedDocs.Select(x => x.Id.Value));
                    connection.Release(transactionAtBeginningOfLoop);

                    // Inserted rows are read back by server id after the release, and their mobile
                    // ids are copied onto the new document objects.
                    var mobileIdsByServerId = FetchMobileIdsForServerIds(connection, userProfileConnectionId, "WorkOrderDocuments", String.Join(",", newDocs.Select(x => x.ServerId)));
                    foreach (var downloaded in newDocs)
                    {
                        downloaded.Id = mobileIdsByServerId[downloaded.ServerId.Value];
                    }

                    // The event carries only the updated documents and an empty shared-document
                    // list; new documents are not included.
                    Mxp.Messenger.Publish(new DocumentsUpdatedEvent(this, new DocumentsUpdatedEventArgs(updatedDocs, new List<SharedDocument>(), true)));

                    return Notification.Success();
                },
                "Sync Document Downloads Repository: Bulk saving downloaded work order documents");
        }

        /// <summary>
        /// Builds one conflict context per entry from its work order id, mobile id, offline-change
        /// flag and server id. All results the handler returns are collected into the caller's
        /// Notification.
        /// </summary>
        void HandleDeletesWithOfflineChanges(IDbConnection connection, int userProfileConnectionId, Dictionary<long, DocumentDeleteData> deleteData, Notification results)
        {
            foreach (var pair in deleteData)
            {
                var conflictCtx = WorkOrderConflictContext.CreateForWorkOrderDocument(userProfileConnectionId, pair.Value.WorkOrderId, pair.Value.MobileId, pair.Value.HasOfflineChanges, pair.Value.ServerId);
                results.AddRange(_conflictHandler.ForDelete(connection, conflictCtx));
            }
        }

        Dictionary<long, DocumentDeleteData> FetchDocumentDeleteData(IDbConnection connection, int userProfileConnectionId, string serverIdsFilter)
        {
            // HasOfflineChanges is 1 when any WorkOrderChangeLog row references the document.
            // ParentId is aliased to WorkOrderId so it fills DocumentDeleteData.WorkOrderId.
            var sql = $@"
                SELECT DISTINCT
                    t.Id MobileId, 
                    t.ServerId, 
                    t.ParentId WorkOrderId, 
                    CASE WHEN cl.Id IS NULL THEN 0 ELSE 1 END AS HasOfflineChanges
                FROM 
                    {"WorkOrderDocuments"} t 
                    LEFT OUTER JOIN WorkOrderChangeLog cl ON cl.DocumentId = t.Id 
                WHERE 
                    t.ServerId IN ({serverIdsFilter}) AND t.UserProfileConnectionId = {userProfileConnectionId}";

            // The key is the server id. Each document row is left-joined to the change log, and
            // DISTINCT folds a document with several log entries into a single row.
            return connection.Query<DocumentDeleteData>(sql).ToDictionary(x => x.ServerId, x => x);
        }

        /// <summary>
        /// Adds the parent work order id to the ids and offline-change flag, which the conflict
        /// context needs.
        /// </summary>
        class DocumentDeleteData : IdsAndChanges
        {
            public int WorkOrderId { get; set; }
        }

        /// <summary>
        /// An empty id list returns before any SQL runs, so an empty IN () list is never issued.
        /// </summary>
        void ClearDocumentDownloadErrors(IDbConnection connection, IEnumerable<int> documentIds)
        {
            var filter = string.Join(",", documentIds);
            if (string.IsNullOrEmpty(filter))
                return;

            var sql = $@"DELETE FROM WorkOrderErrors WHERE DocumentId IN ({filter}) AND ErrorType = ?";
            connection.Execute(sql, ErrorType.DownloadSave);
        }

        /// <summary>
        /// The inner join to WorkOrders drops documents whose parent work order row is missing, so
        /// such downloads are treated as new. HasOfflineChanges is true when a
        /// WorkOrderDocumentsOfflineState row exists for the document. ToDictionary throws if a
        /// server id appears on more than one returned row.
        /// </summary>
        Dictionary<long, DocumentDataForDownload> FetchDocumentDataForDownload(int userProfileConnectionId, IDbConnection connection, IEnumerable<long> serverDocumentIds)
        {
            var filter = string.Join(",", serverDocumentIds.Distinct());

            var sql = $@"
SELECT 
    w.Id MobileWorkOrderId, 
    d.Id MobileDocumentId, 
    d.ContentVersion ContentVersion, 
    d.ServerId ServerDocumentId, 
    d.ServerStandardDocumentId,
    d.Classification,
    d.HasContent,
    (WDS.WorkOrderDocumentId IS NOT NULL) AS HasOfflineChanges    
FROM 
    WorkOrderDocuments d
        LEFT JOIN WorkOrderDocumentsOfflineState WDS ON (WDS.WorkOrderDocumentId == d.Id)
        JOIN WorkOrders w ON (w.Id = d.ParentId)
WHERE 
    d.ServerId IN ({filter}) AND d.UserProfileConnectionId = {userProfileConnectionId}";

            return connection.Query<DocumentDataForDownload>(sql).ToDictionary(x => x.ServerDocumentId, x => x);
        }

        /// <summary>
        /// Property names match the column aliases of the download query so each row maps onto
        /// them.
        /// </summary>
        public class DocumentDataForDownload
        {
            public DocumentClassification Classification { get; set; }
            public int? ContentVersion { get; set; }
            public int? MobileDocumentId { get; set; }
            public int? MobileWorkOrderId { get; set; }
            public long ServerDocumentId { get; set; }
            public long? ServerStandardDocumentId { get; set; }
            public bool HasContent { get; set; }
            public bool HasOfflineChanges { get; set; }
        }

        /// <summary>
        /// Decides how server deletes of documents with offline changes are applied.
        /// </summary>
        readonly ISyncRecordConflictHandlerForWorkOrderDocument _conflictHandler;
        /// <summary>
        /// Produces the insert and update statement and parameter pairs executed during the bulk
        /// save.
        /// </summary>
        readonly WorkOrderSqlBuilder _sqlBuilder = new WorkOrderSqlBuilder();
    }
}
