/*
 * Keeps work order documents and shared template documents on the device, with database rows kept
 * in step with files held by the file repository. The file repository keeps them in separate
 * locations: offline copies for local edits, online copies for content that matches the server,
 * link files keyed by standard document id, and template files. Public async methods run their
 * work through RunRepositoryTaskAsync so that database access is serialised, while the overloads
 * that take a connection let callers join a transaction already open. Local edits go to the
 * WorkOrderDocumentsOfflineState table and the offline file and add change log entries;
 * ConfirmWorkDocumentUploadAsync later writes that state back into WorkOrderDocuments and moves
 * the file online once no later change for the document is left. Savepoints from
 * SaveTransactionPoint are released only while the notification stays valid, and many successful
 * writes publish a DocumentsUpdatedEvent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Repositories.Builders;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.Services;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    /// <summary>
    /// Implements IDocumentsRepository on top of RepositoryBase, which receives the database store.
    /// Every database call below runs on an IDbConnection that is either passed in by a caller or
    /// supplied by the repository task runners, so the connection-taking methods can be combined
    /// inside one outer savepoint.
    /// </summary>
    public class DocumentsRepository : RepositoryBase, IDocumentsRepository
    {
        /// <summary>
        /// Used both to read the pending change log of a work order and to add or remove entries
        /// for document renames, content saves and deletes.
        /// </summary>
        private readonly IChangeLogRepository _changeLogRepository;
        /// <summary>
        /// Holds all document bytes. Files are addressed by user profile connection id, a
        /// FileLocation and an id, which is the mobile row id except for link files, which use the
        /// server standard document id.
        /// </summary>
        private readonly IFileRepository _fileRepository;
        /// <summary>
        /// Clears upload and download-save errors recorded against a document path built by
        /// ErrorPathBuilder.ForDocument.
        /// </summary>
        private readonly IWorkOrderErrorsRepository _workOrderErrorsRepository;
        /// <summary>
        /// One builder per repository instance. It produces the single and per-work-order document
        /// selects, the insert statement and the update that copies offline state into the main
        /// row.
        /// </summary>
        private readonly WorkOrderSqlBuilder _sqlBuilder = new WorkOrderSqlBuilder();

        /// <summary>
        /// Only stores the dependencies; no call is made and no argument is checked here.
        /// </summary>
        public DocumentsRepository(
            IDbStore dbStore,
            IChangeLogRepository changeLogRepository,
            IFileRepository fileRepository,
            IWorkOrderErrorsRepository workOrderErrorsRepository)
            : base(dbStore)
        {
            _changeLogRepository = changeLogRepository;
            _fileRepository = fileRepository;
            _workOrderErrorsRepository = workOrderErrorsRepository;
        }

        /// <summary>
        /// SQL text used by the methods below. Every statement uses positional ? parameters, which
        /// callers must pass in exactly the order the placeholders appear.
        /// </summary>
        public static class SqlConstants
        {
            /// <summary>
            /// Sets the Document column of one WorkOrderDocuments row to null; the single parameter
            /// is the row Id.
            /// </summary>
            public const string SqlClearExistingWorkOrderDocumentAttachmentContent = @"
                UPDATE WorkOrderDocuments 
                    SET 
                        Document = null                        
                WHERE Id = ?
                ";

            /// <summary>
            /// Parameters are the user profile connection id and the server standard document id.
            /// The delete path runs it to decide whether a shared link file still has users.
            /// </summary>
            public const string SqlCountWorkOrdersUsingStandardDocument = @"SELECT COUNT(Id) FROM WorkOrderDocuments WHERE (UserProfileConnectionId = ?) AND (ServerStandardDocumentId = ?)";

            /// <summary>
            /// Parameters are the work order id, the document id and three change types; in this
            /// class the types passed are always RenameDocument, SaveDocumentContent and
            /// DeleteDocument, so every pending entry for the document is removed.
            /// </summary>
            public const string SqlDeleteFromWorkOrderChangeLogAllDocumentChanges =
                "DELETE FROM WorkOrderChangeLog WHERE  (WorkOrderId = ?) AND (DocumentId == ?) AND (Change IN (?,?,?))";

            public const string SqlDeleteFromWorkOrderDocumentsById =
                "DELETE FROM WorkOrderDocuments WHERE (Id = ?)";

            /// <summary>
            /// Same statement as SqlDeleteWorkOrderDocumentOfflineChanges; both remove the offline
            /// state row keyed by document id.
            /// </summary>
            public const string SqlDeleteFromWorkOrderDocumentsOfflineStateById =
                "DELETE FROM WorkOrderDocumentsOfflineState WHERE (WorkOrderDocumentId = ?)";

            public const string SqlDeleteSharedDocument = "DELETE FROM SharedDocuments WHERE (Id = ?)";

            public const string SqlDeleteWorkOrderDocumentOfflineChanges = "DELETE FROM WorkOrderDocumentsOfflineState WHERE WorkOrderDocumentId = ?";

            public const string SqlFetchSharedDocument = @"

                SELECT 
                    S.*
                FROM 
                    SharedDocuments S
                WHERE S.Id = ?
                ";

            /// <summary>
            /// Server ids are matched together with the user profile connection id, so the same
            /// server id under two connections gives two separate rows.
            /// </summary>
            public const string SqlFetchSharedDocumentByServerId = @"

                SELECT 
                    S.*
                FROM 
                    SharedDocuments S                    
                WHERE (S.UserProfileConnectionId = ?) AND (S.ServerId = ?)
                ";

            /// <summary>
            /// Returns no value when the shared document row does not exist.
            /// DeleteSharedDocumentAsync reads it as int? to detect that case.
            /// </summary>
            public const string SqlFetchSharedDocumentUserProfileConnectionId =
                "SELECT UserProfileConnectionId FROM SharedDocuments WHERE Id = ?";

            public const string SqlFetchWorkOrderDocumentUserProfileConnectionId =
                "SELECT UserProfileConnectionId FROM WorkOrderDocuments WHERE Id = ?";

            /// <summary>
            /// Column order is document id, name, size, mandatory shared document id, waiver
            /// result, and callers pass values in that order.
            /// </summary>
            public const string SqlInsertWorkOrderDocumentsOfflineState =
                "INSERT INTO WorkOrderDocumentsOfflineState (WorkOrderDocumentId, Name, Size, MandatorySharedDocumentId, WaiverResult) VALUES(?,?,?,?,?)";

            public const string SqlSelectWorkOrderDocumentIdFromServerId = @"
                SELECT Id 
                FROM 
                    WorkOrderDocuments 
                WHERE (UserProfileConnectionId = ?) AND (ServerId = ?)";

            /// <summary>
            /// The inner join drops a launch state entry whose document row no longer exists, so
            /// the fetch then yields no row.
            /// </summary>
            public const string SqlSelectWorkOrderDocumentLaunchState = @"

                SELECT
                    LS.DocumentId as DocumentId,
                    WD.Name AS DocumentName
                FROM
                    WorkOrderDocumentLaunchState LS
                    JOIN WorkOrderDocuments WD ON (WD.Id = LS.DocumentId)
                ";

            /// <summary>
            /// Parameters are the new size followed by the row Id.
            /// </summary>
            public const string SqlUpdateSharedDocument = @"

                UPDATE SharedDocuments 
                    SET 
                        Size = ?
                WHERE Id = ?
                ";

            /// <summary>
            /// Parameters are the new ContentVersion followed by the row Id.
            /// </summary>
            public const string SqlUpdateWorkOrderDocumentContentVersion = "UPDATE WorkOrderDocuments SET ContentVersion = ? WHERE Id = ? ";

            /// <summary>
            /// Parameters are the flag value followed by the row Id; this class only ever passes
            /// true.
            /// </summary>
            public const string SqlUpdateWorkOrderDocumentsHasContent = "UPDATE WorkOrderDocuments SET HasContent = ? WHERE Id = ?";

            public const string SqlUpdateWorkOrderDocumentSize = @"
                UPDATE WorkOrderDocuments 
                    SET                         
                        Size = ?
                WHERE Id = ?
                ";

            /// <summary>
            /// The key goes last: name, size, mandatory shared document id and waiver result, then
            /// the document id.
            /// </summary>
            public const string SqlUpdateWorkOrderDocumentsOfflineState = @"

                UPDATE WorkOrderDocumentsOfflineState 
                    SET 
                        Name = ?,                         
                        Size = ?,
                        MandatorySharedDocumentId = ?,
                        WaiverResult = ?
                WHERE WorkOrderDocumentId = ?
                ";

            /// <summary>
            /// Yields 0 or 1, which the callers read as bool to choose between the update and the
            /// insert statement.
            /// </summary>
            public const string SqlWorkOrderDocumentsOfflineStateExists = "SELECT EXISTS(SELECT 1 FROM WorkOrderDocumentsOfflineState WHERE (WorkOrderDocumentId = ?))";
        }

        /// <summary>
        /// Runs after the server accepted one change log entry, on a connection the caller owns. A
        /// delete entry with no other delete entry for the document removes the document from the
        /// store. Otherwise, when no other rename, content or sign-off entry for the document
        /// remains, the offline state is folded into the main row; for content and sign-off changes
        /// the offline file is also promoted to the online location and ContentVersion is raised.
        /// Upload errors are cleared last.
        /// </summary>
        public async Task<Notification> ConfirmWorkDocumentUploadAsync(IDbConnection connection, WorkOrderChangeLogEntry entry)
        {
            // Every step below shares this savepoint. It is released only at the end when the
            // notification holds no errors, so a failed file step keeps the database changes
            // unreleased.
            string transaction = connection.SaveTransactionPoint();

            Notification results = new Notification();

            // The row is read before any deletion so that its ids are still available for the
            // error clean-up at the end; it is null when the entry has no document id or the row
            // is gone.
            WorkOrderDocument workOrderDocument = entry.DocumentId.HasValue ? FetchWorkOrderDocument(connection, entry.DocumentId.Value) : null;

            // Entries are treated as other when their SnapshotId differs from the confirmed
            // entry's. For example, if the log holds this rename and a content save for the same
            // document under another snapshot, the content save counts and the offline state is
            // kept.
            List<WorkOrderChangeLogEntry> otherChangeLogEntries = _changeLogRepository.FetchWorkOrderChangeLog(connection, entry.WorkOrderId).Where(x => x.SnapshotId != entry.SnapshotId).ToList();

            // With a second delete entry for the same document still pending, the count is 1 and
            // the document stays, so the store removal waits for the last delete to be confirmed.
            if ((entry.Change == ChangeType.DeleteDocument) &&
                (otherChangeLogEntries.Count(x => (x.Change == ChangeType.DeleteDocument) && x.DocumentId == entry.DocumentId.Value) == 0))
            {
                await DeleteWorkOrderDocumentFromStoreAsync(connection, workOrderDocument, results).ConfigureAwait(false);
            }
            else
            {
                if (entry.DocumentId.HasValue)
                {
                    // Counts later edits of this document. Example: one pending
                    // SaveDocumentContent entry gives 1, which skips the merge so the offline
                    // state and file survive for that later upload.
                    int otherChangesForDocument = otherChangeLogEntries.Count(x => x.DocumentId == entry.DocumentId.Value && (x.Change == ChangeType.RenameDocument || x.Change == ChangeType.SaveDocumentContent || x.Change == ChangeType.SignOff));

                    if ((workOrderDocument != null) && (otherChangesForDocument == 0))
                    {
                        // Reads the offline state row as a WorkOrderDocument. FirstOrDefault
                        // passes null to the builder when no offline state exists.
                        List<WorkOrderDocument> offlineState = connection.Query<WorkOrderDocument>("SELECT * FROM WorkOrderDocumentsOfflineState WHERE WorkOrderDocumentId = ?", entry.DocumentId.Value);
                        SqlBuilderResult result = _sqlBuilder.CreateSqlUpdateWorkOrderDocumentsFromOfflineState(offlineState.FirstOrDefault(), entry.DocumentId.Value);
                        connection.Execute(result.Statement, result.Parameters);

                        // The offline state is removed only after its values were copied into
                        // WorkOrderDocuments, so reads then see only the main row.
                        connection.Execute("DELETE FROM WorkOrderDocumentsOfflineState WHERE WorkOrderDocumentId = ?", entry.DocumentId.Value);

                        // A confirmed rename stops here: only the name and state columns change
                        // and the files stay where they are.
                        if ((entry.Change == ChangeType.SaveDocumentContent) || (entry.Change == ChangeType.SignOff))
                        {
                            // No changes for this document after up sync so we are safe to release the offline store
                            await RestoreWorkOrderDocumentOfflineToOnlineAsync(workOrderDocument, results).ConfigureAwait(false);

                            if (results.IsValid())
                            {
                                // The offline copy is deleted only after the online copy was
                                // written successfully, so the content is never left without a
                                // copy.
                                results.AddRange(await _fileRepository.DeleteFileAsync(workOrderDocument.UserProfileConnectionId.Value, FileLocation.WorkOrderDocumentsOffline, workOrderDocument.Id.Value).ConfigureAwait(false));
                            }

                            if (results.IsValid())
                            {
                                // Example: a confirmed content save on a row with ContentVersion 3
                                // stores 4.
                                int contentVersion = workOrderDocument.ContentVersion.Value + 1;
                                connection.Execute("UPDATE WorkOrderDocuments SET ContentVersion = ? WHERE Id = ? ", contentVersion, workOrderDocument.Id);
                            }
                        }
                    }
                }
            }

            // This also runs on the delete path, using the row read before it was deleted.
            if (results.IsValid() && workOrderDocument != null)
            {
                results.AddRange(_workOrderErrorsRepository.DeleteErrors(connection, ErrorPathBuilder.ForDocument(workOrderDocument.UserProfileConnectionId.Value, workOrderDocument.ParentId.Value, workOrderDocument.Id.Value), ErrorType.Upload));
            }

            // When any step added errors the savepoint stays unreleased and the notification is
            // returned with them.
            if (results.IsValid())
            {
                connection.Release(transaction);
            }

            return results;
        }

        /// <summary>
        /// Duplicates a document as a new local row named filename and copies the source's current
        /// content into the new row's offline file. The row insert adds no change log entry, but
        /// the content save adds a SaveDocumentContent entry. Returns null when the notification
        /// collected errors.
        /// </summary>
        public async Task<WorkOrderDocument> CopyWorkOrderDocumentAsync(int documentId, string filename, Notification results)
        {
            string taskName = "Work Task Spares Repository: CopyWorkOrderDocumentAsync";
            // This will run on it's own thread so that the DB access can be serialised
            return await RunRepositoryTaskAsync<WorkOrderDocument>(
                async (connection, notification) =>
                {
                    Logger.Debug("Document Repository:  Copy Document [{0}] to new document with filname [{1}]", documentId, filename);

                    // This fetched instance becomes the new document after its identity fields are
                    // reset below.
                    WorkOrderDocument document = FetchWorkOrderDocument(connection, documentId);

                    // A null Id makes SaveOfflineWorkOrderDocument insert a new row. A null
                    // ServerId marks it as local, so a later delete removes it directly instead of
                    // queuing a server delete. Version and ContentVersion start at 1 and 0.
                    document.Id = null;
                    document.Version = 1;
                    document.ContentVersion = 0;
                    document.ServerId = null;
                    document.Name = filename;

                    string transaction = connection.SaveTransactionPoint();

                    // Fetched a second time because the first instance was changed above; the
                    // source's own Id, classification and standard document id decide where its
                    // content is read from.
                    WorkOrderDocument existingDocument = FetchWorkOrderDocument(connection, documentId);

                    // The content source is disposed when the block ends, after its stream has
                    // been copied.
                    using (DocumentContent content = await FetchWorkOrderDocumentContentAsync(existingDocument, notification).ConfigureAwait(false))
                    {
                        if (results.IsValid())
                        {

                            // Inserts the new row and its offline state; the false argument
                            // suppresses the rename change log entry.
                            if (SaveOfflineWorkOrderDocument(connection, document.UserProfileConnectionId.Value, document, notification, false))
                            {
                                // The stream opened here is the one copied into the new document's
                                // offline file.
                                using (Stream stream = await content.OpenAsync(FileAccess.Read, CancellationToken.None).ConfigureAwait(false))
                                {
                                    // serverUpdate is false, so the bytes go to the offline
                                    // location and the offline state gets the copied size.
                                    if (await SaveWorkOrderDocumentContentAsync(connection, document, stream, notification, false, true).ConfigureAwait(false))
                                    {
                                        // The savepoint is released only when both the row and the
                                        // content were saved.
                                        connection.Release(transaction);

                                        Logger.Debug("Document Repository:  Copy Document [{0}] to new document with filname [{1}] - Done", documentId, filename);
                                    }
                                }
                            }
                        }
                    }

                    // On success the copy is announced as a local change; on failure null is
                    // returned to the caller.
                    if (notification.IsValid())
                    {
                        NotifyDocumentsUpdated(new[] { document }, Array.Empty<SharedDocument>(), false);
                    }
                    else
                    {
                        document = null;
                    }

                    return document;
                }, results, taskName).ConfigureAwait(false);
        }

        /// <summary>
        /// Delegates to the file repository without touching the database.
        /// </summary>
        public async Task<IFile> CreateTemporaryFileAsync()
        {
            return await _fileRepository.CreateTemporaryFileAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Creates a new Attachment document on workOrder from a stream and stores the content
        /// offline. The row save never adds a change log entry; withChangeLog controls only the
        /// content entry. Returns the row as reread from the database, or null on failure.
        /// </summary>
        public async Task<WorkOrderDocument> CreateWorkOrderDocumentAsync(
            WorkOrder workOrder,
            string fileNameWithExtension,
            Stream content,
            Notification results,
            bool withChangeLog = true)
        {
            // Checked before the repository task starts, so an empty name reaches neither the
            // database nor the file store.
            if (string.IsNullOrEmpty(fileNameWithExtension))
            {
                Logger.Error(() => "Document Repository:  Create Document: fileNameWithExtension is null or empty");
                results.Add(new NotificationItem("This error must not occur: Document Repository:  Create Document: fileNameWithExtension is null or empty", SeverityType.Error));
                return null;
            }

            string taskName = "Documents Repository: Creating Work Order Document";

            // This will run on it's own thread so that the DB access can be serialised
            return await RunRepositoryTaskAsync<WorkOrderDocument>(
                async (connection, notification) =>
                {
                    WorkOrderDocument workOrderDocument = new WorkOrderDocument();

                    Logger.Debug("Document Repository:  Create Document [{0}]", fileNameWithExtension);

                    // The connection and work order id are copied from the work order; ParentId is
                    // later used as the work order id in change log entries and error paths.
                    workOrderDocument.UserProfileConnectionId = workOrder.UserProfileConnectionId;
                    workOrderDocument.ParentId = workOrder.Id;
                    // Only the file name part is stored. For example, a path ending in
                    // folder/photo.jpg gives photo.jpg.
                    workOrderDocument.Name = Path.GetFileName(fileNameWithExtension);
                    workOrderDocument.Classification = DocumentClassification.Attachment;

                    // One savepoint covers the row insert and the content save, so both are
                    // released together.
                    string transaction = connection.SaveTransactionPoint();

                    // The document has no Id yet, so this inserts the row and writes the new Id
                    // back onto workOrderDocument.
                    if (SaveOfflineWorkOrderDocument(connection, workOrderDocument.UserProfileConnectionId.Value, workOrderDocument, notification, false))
                    {
                        // Both steps report into notification, which the check below reads.
                        if (await SaveWorkOrderDocumentContentAsync(connection, workOrderDocument, content, notification, false, withChangeLog).ConfigureAwait(false))
                        {
                            Logger.Debug("Document Repository:  Create Document [{0}] - Done", fileNameWithExtension);
                        }
                    }

                    if (notification.IsValid())
                    {
                        connection.Release(transaction);

                        // Reread so the returned object holds the stored values, including
                        // HasContent set by the content save.
                        workOrderDocument = FetchWorkOrderDocument(connection, workOrderDocument.Id.Value);

                        NotifyDocumentsUpdated(new[] { workOrderDocument }, Array.Empty<SharedDocument>(), false);
                    }
                    else
                    {
                        workOrderDocument = null;
                    }

                    return workOrderDocument;
                }, results, taskName).ConfigureAwait(false);
        }

        /// <summary>
        /// Removes the shared document whose server id matches under the given connection, together
        /// with its template file. When no row matches, nothing is changed and no event is
        /// published.
        /// </summary>
        public async Task<Notification> DeleteSharedDocumentByServerIdAsync(int userProfileConnectionId, long serverDocumentId)
        {
            Notification results = new Notification();

            string taskName = "Documents Repository: DeleteSharedDocumentByServerIdAsync";

            await RunRepositoryTaskAsync<Notification>(
                async (connection, notification) =>
                {
                    // Existence is checked first so that the Id lookup below runs only when a row
                    // exists.
                    if (connection.ExecuteScalar<bool>("SELECT EXISTS(SELECT Id FROM SharedDocuments WHERE ServerId = ? AND UserProfileConnectionId = ?)", serverDocumentId, userProfileConnectionId))
                    {
                        int mobileId = connection.ExecuteScalar<int>("SELECT Id FROM SharedDocuments WHERE ServerId = ? AND UserProfileConnectionId = ?", serverDocumentId, userProfileConnectionId);

                        string transaction = connection.SaveTransactionPoint();

                        // Removes the row by the mobile id; the template file is keyed by that
                        // same id.
                        connection.Execute(SqlConstants.SqlDeleteSharedDocument, mobileId);

                        notification.AddRange(await _fileRepository.DeleteFileAsync(userProfileConnectionId, FileLocation.TemplateDocuments, mobileId).ConfigureAwait(false));

                        if (results.IsValid())
                        {
                            connection.Release(transaction);
                        }

                        notification.AddRange(await DeleteSharedDocumentAsync(connection, mobileId).ConfigureAwait(false));

                        if (results.IsValid())
                        {
                            // The event carries empty lists with updateFromServer true, so
                            // listeners learn only that shared documents changed from the server.
                            NotifyDocumentsUpdated(Array.Empty<WorkOrderDocument>(), Array.Empty<SharedDocument>(), true);
                        }
                    }

                    return results;
                }, results, taskName).ConfigureAwait(false);

            return results;
        }

        /// <summary>
        /// Wraps the connection-taking overload in a repository task. The event is published only
        /// when that overload reports success, with serverDelete passed on as updateFromServer.
        /// </summary>
        public async Task<Notification> DeleteWorkOrderDocumentAsync(int id, bool serverDelete)
        {
            Notification results = new Notification();

            string taskName = "Documents Repository: Creating Work Order Document";

            await RunRepositoryTaskAsync<Task>(
                async (connection) =>
                {
                    if (await DeleteWorkOrderDocumentAsync(connection, id, serverDelete, results).ConfigureAwait(false))
                    {
                        NotifyDocumentsUpdated(Array.Empty<WorkOrderDocument>(), Array.Empty<SharedDocument>(), serverDelete);
                    }
                }, results, taskName).ConfigureAwait(false);

            return results;
        }

        /// <summary>
        /// Removes a document's offline state, its row and its offline and online files. The shared
        /// link file is removed only when no other document of the same user profile connection
        /// still points at that standard document.
        /// </summary>
        public async Task<bool> DeleteWorkOrderDocumentFromStoreAsync(IDbConnection connection, WorkOrderDocument document, Notification results)
        {
            // The offline state and offline file go first, then the row, then the online file.
            connection.Execute(SqlConstants.SqlDeleteFromWorkOrderDocumentsOfflineStateById, document.Id.Value);

            results.AddRange(await _fileRepository.DeleteFileAsync(document.UserProfileConnectionId.Value, FileLocation.WorkOrderDocumentsOffline, document.Id.Value).ConfigureAwait(false));

            // The row is deleted before the usage count below runs, which the count relies on.
            connection.Execute(SqlConstants.SqlDeleteFromWorkOrderDocumentsById, document.Id.Value);

            results.AddRange(await _fileRepository.DeleteFileAsync(document.UserProfileConnectionId.Value, FileLocation.WorkOrderDocumentsOnline, document.Id.Value)
                .ConfigureAwait(false));

            if (document.ServerStandardDocumentId.HasValue)
            {
                // The count runs after this document's row is deleted, so a result of 0 means no
                // other document of this user profile connection uses the link file.
                if (connection.ExecuteScalar<int>(SqlConstants.SqlCountWorkOrdersUsingStandardDocument, document.UserProfileConnectionId, document.ServerStandardDocumentId.Value) == 0)
                {
                    results.AddRange(await _fileRepository.DeleteFileAsync(document.UserProfileConnectionId.Value, FileLocation.WorkOrderDocumentLinks, document.ServerStandardDocumentId.Value).ConfigureAwait(false));
                }
            }

            // Reports whether every file deletion succeeded; the database deletions have already
            // run either way.
            return results.IsValid();
        }

        /// <summary>
        /// Runs synchronously on the calling thread and returns the ServerId and Version of every
        /// stored shared document among serverIds for one connection. Ids with no stored row are
        /// simply absent from the result.
        /// </summary>
        public List<SharedDocumentVersions> FetchDocumentVersionsForServerIds(int userProfileConnectionId, List<long> serverIds, Notification results)
        {
            string taskName = "Documents Repository: FetchDocumentVersionsForServerIds";
            return RunRepositoryTaskOnCurrentThread<List<SharedDocumentVersions>>(
                (connection, notification) =>
                {
                    List<SharedDocumentVersions> sharedDocumentVersions = new List<SharedDocumentVersions>();

                    // An empty list returns at once, since an empty IN () list would not form
                    // valid SQL.
                    if (!serverIds.Any())
                    {
                        return sharedDocumentVersions;
                    }

                    // The ids are long values written into the statement as numbers. For example,
                    // 12 and 40 give the clause ServerId IN (12,40).
                    string serverIdList = string.Join(",", serverIds);

                    string selectDocumentVersionSql = @"
                SELECT 
                    ServerId, Version
                FROM 
                    SharedDocuments
                WHERE (UserProfileConnectionId = ?) AND (ServerId IN (" + serverIdList + "))";

                    sharedDocumentVersions = connection.Query<SharedDocumentVersions>(selectDocumentVersionSql, userProfileConnectionId);

                    return sharedDocumentVersions;
                }, results, taskName);
        }

        /// <summary>
        /// Returns the first row matching the server id under the connection, or null when there is
        /// none.
        /// </summary>
        public async Task<SharedDocument> FetchSharedDocumentByServerIdAsync(int userProfileConnectionId, long serverDocumentId, Notification results)
        {
            string taskName = "Documents Repository: FetchSharedDocumentByServerId";

            // This will run on it's own thread so that the DB access can be serialised
            return await RunRepositoryTaskAsync<SharedDocument>(
                (connection) =>
                {
                    SharedDocument result = null;

                    List<SharedDocument> documents = connection.Query<SharedDocument>(SqlConstants.SqlFetchSharedDocumentByServerId, userProfileConnectionId, serverDocumentId);

                    // Guards against a null result from Query before FirstOrDefault is taken.
                    if (documents != null)
                    {
                        result = documents.FirstOrDefault();
                    }

                    return result;
                }, results, taskName).ConfigureAwait(false);
        }

        /// <summary>
        /// Reads the template file by mobile id straight from the file repository, without any
        /// database access or repository task.
        /// </summary>
        public async Task<DocumentContent> FetchSharedDocumentContentAsync(int userProfileConnectionId, int id, Notification results)
        {
            return await _fileRepository.OpenFileAsync(userProfileConnectionId, FileLocation.TemplateDocuments, id, results).ConfigureAwait(false);
        }

        /// <summary>
        /// The builder turns the connection id and search text into a parameterised select; a null
        /// query result is replaced by an empty list.
        /// </summary>
        public async Task<IList<SharedDocument>> FetchSharedDocumentsAsync(int userProfileConnectionId, string searchText, Notification results)
        {
            string taskName = "Documents Repository: FetchSharedDocumentsAsync";

            // This will run on it's own thread so that the DB access can be serialised
            return await RunRepositoryTaskAsync(
                    (connection) =>
                    {
                        SqlBuilderResult sql = SharedDocumentSqlBuilder.CreateFetchDocumentsSelectSql(userProfileConnectionId, searchText);
                        return connection.Query<SharedDocument>(sql.Statement, sql.Parameters) ?? new List<SharedDocument>();
                    }, results, taskName)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Returns null when no row has the given id.
        /// </summary>
        public async Task<WorkOrderDocument> FetchWorkOrderDocumentAsync(int id, Notification results)
        {
            string taskName = "Documents Repository: Fetch Work Order Document";

            // This will run on it's own thread so that the DB access can be serialised
            return await RunRepositoryTaskAsync<WorkOrderDocument>(
                (connection) =>
                {
                    return FetchWorkOrderDocument(connection, id);
                }, results, taskName).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns null when the row does not exist. The returned content comes from the location
        /// chosen by the private overload, and the caller is responsible for disposing it.
        /// </summary>
        public async Task<DocumentContent> FetchWorkOrderDocumentContentAsync(int id, Notification results)
        {
            string taskName = "Documents Repository: Fetch Work Order Document Content";

            // This will run on it's own thread so that the DB access can be serialised
            return await RunRepositoryTaskAsync<DocumentContent>(
                async (connection, notification) =>
                {
                    DocumentContent content = null;

                    WorkOrderDocument workOrderDocument = FetchWorkOrderDocument(connection, id);

                    if (workOrderDocument != null)
                    {
                        content = await FetchWorkOrderDocumentContentAsync(workOrderDocument, notification).ConfigureAwait(false);
                    }

                    return content;
                }, results, taskName).ConfigureAwait(false);
        }

        /// <summary>
        /// Runs on the calling thread. SaveWorkOrderDocumentLaunchStateAsync keeps at most one row,
        /// so only the first row is read; the result is null when none exists.
        /// </summary>
        public WorkOrderDocumentLaunchState FetchWorkOrderDocumentLaunchState(Notification results)
        {
            var taskName = "Document Repository: Fetch Work Order Document Launch State";
            return RunRepositoryTaskOnCurrentThread<WorkOrderDocumentLaunchState>(
                (connection, notification) =>
                {
                    return connection.Query<WorkOrderDocumentLaunchState>(SqlConstants.SqlSelectWorkOrderDocumentLaunchState).FirstOrDefault();
                }, results, taskName);
        }

        /// <summary>
        /// Every document of the work order is read. When includeDocumentsPendingDelete is false,
        /// rows flagged PendingDeletion are filtered out in memory.
        /// </summary>
        public List<WorkOrderDocument> FetchWorkOrderDocuments(IDbConnection connection, int workOrderId, bool includeDocumentsPendingDelete)
        {
            string sqlSelect = _sqlBuilder.CreateSqlSelectWorkOrderDocuments(workOrderId);
            List<WorkOrderDocument> selectResults = connection.Query<WorkOrderDocument>(sqlSelect);
            return includeDocumentsPendingDelete ? selectResults : selectResults.Where(x => !x.PendingDeletion).ToList();
        }

        /// <summary>
        /// By default the result includes documents pending deletion, unlike a call that passes
        /// false.
        /// </summary>
        public async Task<List<WorkOrderDocument>> FetchWorkOrderDocumentsAsync(int workOrderId, Notification results, bool includeDocumentsPendingDelete = true)
        {
            string taskName = "Documents Repository: Fetch Work Order Document Content";

            // This will run on it's own thread so that the DB access can be serialised
            return await RunRepositoryTaskAsync<List<WorkOrderDocument>>(
                (connection) =>
                {
                    return FetchWorkOrderDocuments(connection, workOrderId, includeDocumentsPendingDelete);
                }, results, taskName);
        }

        /// <summary>
        /// Inserts the row when the document has no Id, then inserts or updates its offline state
        /// with the name, size, mandatory shared document id and waiver result. It can also queue a
        /// RenameDocument entry. Returns whether the notification is still valid.
        /// </summary>
        public bool SaveOfflineWorkOrderDocument(IDbConnection connection, int userProfileConnectionId, WorkOrderDocument document, Notification results, bool withChangeLog)
        {
            // A DocumentLink needs a ServerStandardDocumentId because its content is stored and
            // read under that id.
            Check.Assert(document.Classification != DocumentClassification.DocumentLink || document.ServerStandardDocumentId.HasValue, () => "A document link must always contain a standard StandardDocumentId value");

            Logger.Debug("Document Repository:  Saving Document {0} for WorkOrder: {1}", document.Name, document.ParentId);

            // Nested savepoint, so a caller's outer savepoint still covers this work.
            string transaction = connection.SaveTransactionPoint();

            // The new Id comes from the table's auto-increment key and is written back onto the
            // passed document, so the caller sees it afterwards.
            if (!document.Id.HasValue)
            {
                SqlBuilderResult sqlBuilderResult = _sqlBuilder.CreateWorkOrderDocumentInsertSql(document, userProfileConnectionId);
                connection.Execute(sqlBuilderResult.Statement, sqlBuilderResult.Parameters);

                document.Id = connection.GetAutoIncrementPrimaryKey("WorkOrderDocuments");
            }

            // Choosing between update and insert keeps exactly one offline state row per document
            // across repeated saves.
            if (connection.ExecuteScalar<bool>(SqlConstants.SqlWorkOrderDocumentsOfflineStateExists, document.Id))
            {
                // Update the current state
                connection.Execute(SqlConstants.SqlUpdateWorkOrderDocumentsOfflineState, document.Name, document.Size, document.MandatorySharedDocumentId, document.WaiverResult, document.Id);
            }
            else
            {
                // Insert a state entry
                connection.Execute(SqlConstants.SqlInsertWorkOrderDocumentsOfflineState, document.Id, document.Name, document.Size, document.MandatorySharedDocumentId, document.WaiverResult);
            }

            if (withChangeLog)
            {
                // The entry is recorded as RenameDocument whenever change logging is on, whether
                // or not the name actually changed.
                SaveDocumentChangeLogEntry(connection, document, results, ChangeType.RenameDocument);
            }

            if (results.IsValid())
            {
                connection.Release(transaction);
            }
            else
            {
                // On failure this method calls Rollback on the connection, whereas the other
                // methods here only leave their savepoint unreleased.
                connection.Rollback();
            }

            return results.IsValid();
        }

        /// <summary>
        /// Runs the connection-taking save in a repository task and publishes a local update event
        /// only when it succeeded.
        /// </summary>
        public async Task<Notification> SaveOfflineWorkOrderDocumentAsync(int userProfileConnectionId, WorkOrderDocument document, bool withChangeLog)
        {
            string taskName = "Documents Repository: Saving Offline Work Order Document";
            Notification results = new Notification();

            // This will run on it's own thread so that the DB access can be serialised
            return await RunRepositoryTaskAsync<Notification>(
                (connection, notification) =>
                {
                    if (SaveOfflineWorkOrderDocument(connection, userProfileConnectionId, document, notification, withChangeLog))
                    {
                        NotifyDocumentsUpdated(new[] { document }, Array.Empty<SharedDocument>(), false);
                    }

                    return notification;
                }, results, taskName).ConfigureAwait(false);
        }

        /// <summary>
        /// Inserts or updates a shared document matched by connection and ServerId; ServerId must
        /// have a value. The final Id is written back onto document, and an update event is
        /// published.
        /// </summary>
        public async Task<Notification> SaveSharedDocumentAsync(int userProfileConnectionId, SharedDocument document)
        {
            string taskName = $"Documents Repository: Save Shared Document {document.Code}";

            return await RunRepositoryTaskAsync(
                (connection) =>
                {
                    string transaction = connection.SaveTransactionPoint();

                    // Looked up by server id rather than mobile id, so a server refresh of a known
                    // document updates the existing row instead of adding a duplicate.
                    SharedDocument existingDocument = connection.Query<SharedDocument>(SqlConstants.SqlFetchSharedDocumentByServerId, userProfileConnectionId, document.ServerId.Value).FirstOrDefault();

                    if (existingDocument != null)
                    {
                        // A caller-supplied Id is kept; otherwise the existing row's Id is copied
                        // onto document before Update.
                        if (!document.Id.HasValue)
                        {
                            document.Id = existingDocument.Id;
                        }

                        connection.Update(document);
                    }
                    else
                    {
                        connection.Insert(document);

                        // For a new row, the auto-increment key becomes the document's Id.
                        document.Id = connection.GetAutoIncrementPrimaryKey("SharedDocuments");
                    }

                    connection.Release(transaction);

                    NotifyDocumentsUpdated(Array.Empty<WorkOrderDocument>(), new[] { document }, false);
                }, taskName);
        }

        /// <summary>
        /// Writes template content for the shared document with mobile id id, stores content.Length
        /// as its Size and publishes the reread row.
        /// </summary>
        public async Task<Notification> SaveSharedDocumentContentAsync(int userProfileConnectionId, int id, Stream content)
        {
            string taskName = "Documents Repository: Save Shared Document Content";

            Check.ArgumentNotNull(content, nameof(content));

            return await RunRepositoryTaskAsync(async (connection) =>
            {
                SharedDocument document = null;
                var results = new Notification();

                // The file is written before the savepoint is taken, so the file write is not
                // covered by it.
                SaveFileResult saveResult = await _fileRepository.SaveFileAsync(userProfileConnectionId, FileLocation.TemplateDocuments, id, content).ConfigureAwait(false);
                results.AddRange(saveResult.Notification);

                string transaction = connection.SaveTransactionPoint();

                // The size comes from the stream's Length, so the stream must report its length.
                connection.Execute(SqlConstants.SqlUpdateSharedDocument, content.Length, id);

                if (results.IsValid())
                {
                    connection.Release(transaction);

                    // Reread after the update so the event carries the new Size.
                    List<SharedDocument> documents = connection.Query<SharedDocument>(SqlConstants.SqlFetchSharedDocument, id);

                    document = documents.FirstOrDefault();
                }

                if (results.IsValid())
                {
                    NotifyDocumentsUpdated(Array.Empty<WorkOrderDocument>(), new[] { document }, false);
                }

                return results;
            }, taskName);
        }

        /// <summary>
        /// Saves document content on a connection the caller owns. serverUpdate true means the
        /// bytes came from the server: they go to the online or link location and the size goes to
        /// the main row. Otherwise they go to the offline file and the size goes to the offline
        /// state. HasContent is set in both cases, and only local saves can add a change log entry.
        /// </summary>
        public async Task<bool> SaveWorkOrderDocumentContentAsync(IDbConnection connection, WorkOrderDocument document, Stream content, Notification results, bool serverUpdate, bool withChangeLog)
        {
            Check.Assert(content != null, () => "content may not be null");
            Check.Assert(document.Id.HasValue, () => "document.Id may not be null. Can only save content for a document that exists.");

            Logger.Debug("Document Repository:  Saving Document Content for {0} on Work Order {1}, classifciation {2}", document.Name, document.ParentId, document.Classification);

            // Nested savepoint covering the size, state and flag updates below.
            string transaction = connection.SaveTransactionPoint();

            SaveFileResult saveResult;

            // V13 Change : when we save to the server we now treat documents and links differently 
            if (serverUpdate)
            {
                // Attachments and sign-offs are stored per document under its own Id.
                if (document.Classification == DocumentClassification.Attachment || document.Classification == DocumentClassification.Signoff)
                {
                    saveResult = await _fileRepository.SaveFileAsync(document.UserProfileConnectionId.Value, FileLocation.WorkOrderDocumentsOnline, document.Id.Value, content).ConfigureAwait(false);
                }
                else
                {
                    // Every other classification is stored under ServerStandardDocumentId, so
                    // documents linking the same standard document share one file;
                    // DeleteWorkOrderDocumentFromStoreAsync counts these users before removing it.
                    saveResult = await _fileRepository.SaveFileAsync(document.UserProfileConnectionId.Value, FileLocation.WorkOrderDocumentLinks, document.ServerStandardDocumentId.Value, content).ConfigureAwait(false);
                }

                // The size written here is the byte count the file repository reports, not a value
                // from the document object.
                connection.Execute(SqlConstants.SqlUpdateWorkOrderDocumentSize, saveResult.ContentLength, document.Id);
            }
            else
            {
                saveResult = await _fileRepository.SaveFileAsync(document.UserProfileConnectionId.Value, FileLocation.WorkOrderDocumentsOffline, document.Id.Value, content).ConfigureAwait(false);

                // The same insert-or-update as in SaveOfflineWorkOrderDocument, but the size comes
                // from the bytes written.
                if (connection.ExecuteScalar<bool>(SqlConstants.SqlWorkOrderDocumentsOfflineStateExists, document.Id))
                {
                    // Update the current state
                    connection.Execute(SqlConstants.SqlUpdateWorkOrderDocumentsOfflineState, document.Name, saveResult.ContentLength, document.MandatorySharedDocumentId, document.WaiverResult, document.Id);
                }
                else
                {
                    // Insert a state entry
                    connection.Execute(SqlConstants.SqlInsertWorkOrderDocumentsOfflineState, document.Id, document.Name, saveResult.ContentLength, document.MandatorySharedDocumentId, document.WaiverResult);
                }
            }

            // The file save's notification is merged only after the database writes above, which
            // stay under the unreleased savepoint when it reports errors.
            results.AddRange(saveResult.Notification);

            connection.Execute(SqlConstants.SqlUpdateWorkOrderDocumentsHasContent, true, document.Id);

            // Content from the server is never logged as a change, even when withChangeLog is
            // true.
            if (withChangeLog && !serverUpdate)
            {
                SaveDocumentChangeLogEntry(connection, document, results, ChangeType.SaveDocumentContent);
            }

            if (results.IsValid())
            {
                connection.Release(transaction);
            }
            else
            {
                Logger.Error("Document Repository:  Saving Document Content for {0} on Work Order {1}, classifciation {2} - failed {3}", document.Name, document.ParentId, document.Classification, results.ToString());
            }

            return results.IsValid();
        }

        /// <summary>
        /// Runs the connection-taking save in a repository task. On success it publishes the event,
        /// with serverUpdate passed as updateFromServer.
        /// </summary>
        public async Task<Notification> SaveWorkOrderDocumentContentAsync(WorkOrderDocument document, Stream content, bool serverUpdate, bool withChangeLog = true)
        {
            string taskName = "Documents Repository: Save WorkOrder Document Content";
            Notification results = new Notification();

            // This will run on it's own thread so that the DB access can be serialised
            return await RunRepositoryTaskAsync<Notification>(
                async (connection, notification) =>
                {
                    if (await SaveWorkOrderDocumentContentAsync(connection, document, content, notification, serverUpdate, withChangeLog).ConfigureAwait(false))
                    {
                        NotifyDocumentsUpdated(new[] { document }, Array.Empty<SharedDocument>(), serverUpdate);
                    }

                    return notification;
                }, results, taskName).ConfigureAwait(false);
        }

        /// <summary>
        /// Replaces all launch state rows with a single row for documentState.DocumentId.
        /// </summary>
        public Task<Notification> SaveWorkOrderDocumentLaunchStateAsync(WorkOrderDocumentLaunchState documentState)
        {
            var taskName = "Document Repository: Save Work Order Document Launch State";

            return RunRepositoryTaskAsync(
                connection =>
                {
                    // delete existing entries
                    connection.Execute("DELETE FROM WorkOrderDocumentLaunchState");

                    // add new entry
                    connection.Execute("INSERT INTO WorkOrderDocumentLaunchState (DocumentId) VALUES (?)", documentState.DocumentId);
                }, taskName);
        }

        /// <summary>
        /// Stores the server id on the document row without publishing any event.
        /// </summary>
        public async Task<Notification> SetDocumentServerIdAsync(int documentId, long serverId)
        {
            string taskName = $"Documents Repository: Set server id to {serverId} on document with Id {documentId}";

            // This will run on it's own thread so that the DB access can be serialised
            return await RunRepositoryTaskAsync(
                (connection) =>
                {
                    connection.Execute("UPDATE WorkOrderDocuments SET ServerId = ? WHERE Id = ?", serverId, documentId);
                }, taskName).ConfigureAwait(false);
        }

        /// <summary>
        /// Reverts one local document change. It removes the change log entry, the offline state,
        /// the row itself when the document was never synced, the upload errors and, for content
        /// saves, the offline file. Nothing happens when the entry has no document id.
        /// </summary>
        public Task<Notification> UndoOfflineWorkOrderDocumentChangesAsync(WorkOrderChangeLogEntry changeLogEntry)
        {
            string taskName = "Work Order Repository: Undo offline work order document changes";

            // This will run on it's own thread so that the DB access can be serialised
            return RunRepositoryTaskAsync(
                connection =>
                {
                    if (changeLogEntry.DocumentId.HasValue)
                    {
                        // Read before the row can be deleted below, because the error path and
                        // file key both need it.
                        int userProfileConnectionId = connection.ExecuteScalar<int>("SELECT UserProfileConnectionId FROM WorkOrderDocuments WHERE Id = ?", changeLogEntry.DocumentId);

                        string transaction = connection.SaveTransactionPoint();

                        _changeLogRepository.DeleteWorkOrderChangeLogEntry(connection, changeLogEntry);

                        connection.Execute("DELETE FROM WorkOrderDocumentsOfflineState WHERE WorkOrderDocumentId = ?", changeLogEntry.DocumentId);
                        // The ServerId IS NULL condition keeps synced documents; their main row
                        // still holds the last confirmed values because local edits live only in
                        // the offline state table.
                        connection.Execute("DELETE FROM WorkOrderDocuments WHERE (Id = ?) AND (ServerId IS NULL)", changeLogEntry.DocumentId);

                        _workOrderErrorsRepository.DeleteErrors(connection, ErrorPathBuilder.ForDocument(userProfileConnectionId, changeLogEntry.WorkOrderId, changeLogEntry.DocumentId.Value), ErrorType.Upload);

                        // Only content saves produced an offline file, so only they remove one.
                        if (changeLogEntry.Change == ChangeType.SaveDocumentContent)
                        {
                            _fileRepository.DeleteFileAsync(userProfileConnectionId, FileLocation.WorkOrderDocumentsOffline, changeLogEntry.DocumentId.Value);
                        }

                        NotifyDocumentsUpdated(Array.Empty<WorkOrderDocument>(), Array.Empty<SharedDocument>(), false);

                        // The savepoint is released unconditionally once these steps have run.
                        connection.Release(transaction);
                    }
                }, taskName);
        }

        /// <summary>
        /// Queues a server delete for a synced document. Pending rename, content and delete entries
        /// are removed first, then one DeleteDocument entry is saved; the row and files stay until
        /// that delete is confirmed.
        /// </summary>
        private void CreateDeleteDocumentChangeLogEntry(IDbConnection connection, WorkOrderDocument document, Notification results)
        {
            // Save the Data in a transaction
            string transaction = connection.SaveTransactionPoint();

            // Repeated deletes of the same document therefore leave a single delete entry, and no
            // earlier edit is uploaded before it.
            connection.Execute(SqlConstants.SqlDeleteFromWorkOrderChangeLogAllDocumentChanges, document.ParentId, document.Id, ChangeType.RenameDocument, ChangeType.SaveDocumentContent, ChangeType.DeleteDocument);

            // The arguments are the work order id, the change type, the current time, the document
            // id, a fresh Guid and no GPS text.
            WorkOrderChangeLogEntry entry = new WorkOrderChangeLogEntry(document.ParentId.Value, ChangeType.DeleteDocument, SystemTime.Now(), document.Id, Guid.NewGuid(), null);

            // The savepoint is released only when the change log save succeeded.
            if (_changeLogRepository.SaveWorkOrderChangeLogEntry(connection, entry, results))
            {
                connection.Release(transaction);

                Logger.Debug("Document Repository:  Mark Work Order Document [{0}] for deletion - DONE", document.Id);
            }
        }

        /// <summary>
        /// Deletes a shared document row and its template file by mobile id. A null connection id
        /// means no row exists, so the method returns an empty notification without changes.
        /// </summary>
        private async Task<Notification> DeleteSharedDocumentAsync(IDbConnection connection, int id)
        {
            Notification results = new Notification();

            int? userProfileConnectionId = connection.ExecuteScalar<int?>(SqlConstants.SqlFetchSharedDocumentUserProfileConnectionId, id);

            if (userProfileConnectionId.HasValue)
            {
                string transaction = connection.SaveTransactionPoint();

                connection.Execute(SqlConstants.SqlDeleteSharedDocument, id);

                results.AddRange(await _fileRepository.DeleteFileAsync(userProfileConnectionId.Value, FileLocation.TemplateDocuments, id).ConfigureAwait(false));

                // The row deletion stays unreleased when the file deletion reported errors.
                if (results.IsValid())
                {
                    connection.Release(transaction);
                }
            }

            return results;
        }

        /// <summary>
        /// Handles three cases. A never-synced document is removed at once along with its pending
        /// entries. A server-side delete removes the document only when no rename or content entry
        /// is pending. A user delete of a synced document is queued. Returns true when the row does
        /// not exist and results had no errors.
        /// </summary>
        private async Task<bool> DeleteWorkOrderDocumentAsync(IDbConnection connection, int id, bool serverDelete, Notification results)
        {
            WorkOrderDocument document = FetchWorkOrderDocument(connection, id);

            if (document != null)
            {
                // The change log is read before the savepoint so the server-delete case can check
                // for pending edits.
                List<WorkOrderChangeLogEntry> changeLog = _changeLogRepository.FetchWorkOrderChangeLog(connection, document.ParentId.Value);

                // Start the transaction
                string transaction = connection.SaveTransactionPoint();

                if (document.ServerId == null)
                {
                    // This is a document the user has added. Just remove the offline document
                    connection.Execute(SqlConstants.SqlDeleteFromWorkOrderChangeLogAllDocumentChanges, document.ParentId, document.Id, ChangeType.RenameDocument, ChangeType.SaveDocumentContent,
                        ChangeType.DeleteDocument);
                    await DeleteWorkOrderDocumentFromStoreAsync(connection, document, results).ConfigureAwait(false);
                }
                else if (serverDelete)
                {
                    // When we upload we need to test there are no outstanding changes for the document ... if there are then we don't delete the document
                    WorkOrderChangeLogEntry renameChangeLogEntry =
                        changeLog.FirstOrDefault(x => x.DocumentId == id && x.Change == ChangeType.RenameDocument);
                    WorkOrderChangeLogEntry saveChangeLogEntry =
                        changeLog.FirstOrDefault(x => x.DocumentId == id && x.Change == ChangeType.SaveDocumentContent);

                    if ((renameChangeLogEntry == null) && (saveChangeLogEntry == null))
                    {
                        WorkOrderChangeLogEntry deleteChangeLogEntry = changeLog.FirstOrDefault(x => x.DocumentId == id && x.Change == ChangeType.DeleteDocument);

                        if (deleteChangeLogEntry != null)
                        {
                            _changeLogRepository.DeleteWorkOrderChangeLogEntry(connection, deleteChangeLogEntry);
                        }

                        await DeleteWorkOrderDocumentFromStoreAsync(connection, document, results).ConfigureAwait(false);
                    }
                    else
                    {
                        results.Add(new NotificationItem(AppResources.DocumentDeleteFailedOfflineChanges));
                    }
                }
                else
                {
                    // A synced document deleted locally keeps its row and files; only a
                    // DeleteDocument entry is queued for upload.
                    CreateDeleteDocumentChangeLogEntry(connection, document, results);
                }

                // Both upload and download-save errors for the document are cleared in every case,
                // including the queued one.
                if (results.IsValid())
                {
                    results.AddRange(_workOrderErrorsRepository.DeleteErrors(connection, ErrorPathBuilder.ForDocument(document.UserProfileConnectionId.Value, document.ParentId.Value, document.Id.Value),
                        ErrorType.Upload));

                    results.AddRange(_workOrderErrorsRepository.DeleteErrors(connection, ErrorPathBuilder.ForDocument(document.UserProfileConnectionId.Value, document.ParentId.Value, document.Id.Value),
                        ErrorType.DownloadSave));
                }

                if (results.IsValid())
                {
                    connection.Release(transaction);
                }
            }

            return results.IsValid();
        }

        /// <summary>
        /// The builder produces the full select for one id; the result is null when no row matches.
        /// </summary>
        private WorkOrderDocument FetchWorkOrderDocument(IDbConnection connection, int id)
        {
            string sqlSelect = _sqlBuilder.CreateSqlSelectWorkOrderDocument(id);
            return connection.Query<WorkOrderDocument>(sqlSelect).FirstOrDefault();
        }

        /// <summary>
        /// Attachments and sign-offs prefer the offline file when one exists. For example, an edit
        /// that has not been confirmed yet is read from offline; after confirmation the offline
        /// copy is deleted and the online file is read. Other classifications read the shared link
        /// file.
        /// </summary>
        private async Task<DocumentContent> FetchWorkOrderDocumentContentAsync(WorkOrderDocument document, Notification results)
        {
            DocumentContent content;

            if (document.Classification == DocumentClassification.Attachment || document.Classification == DocumentClassification.Signoff)
            {
                FileLocation fileLocation = FileLocation.WorkOrderDocumentsOnline;

                if (await _fileRepository.ExistsAsync(document.UserProfileConnectionId.Value, FileLocation.WorkOrderDocumentsOffline, document.Id.Value).ConfigureAwait(false))
                {
                    fileLocation = FileLocation.WorkOrderDocumentsOffline;
                }

                content = await _fileRepository.OpenFileAsync(document.UserProfileConnectionId.Value, fileLocation, document.Id.Value, results).ConfigureAwait(false);
            }
            else
            {
                content = await _fileRepository.OpenFileAsync(document.UserProfileConnectionId.Value, FileLocation.WorkOrderDocumentLinks, document.ServerStandardDocumentId.Value, results).ConfigureAwait(false);
            }

            return content;
        }

        /// <summary>
        /// Publishes one DocumentsUpdatedEvent through the messenger with both lists and the server
        /// flag.
        /// </summary>
        private void NotifyDocumentsUpdated(IList<WorkOrderDocument> workOrderDocuments, IList<SharedDocument> sharedDocuments, bool updateFromServer)
        {
            Messenger.Publish(new DocumentsUpdatedEvent(this, new DocumentsUpdatedEventArgs(workOrderDocuments, sharedDocuments, updateFromServer)));
        }

        /// <summary>
        /// Copies the offline file to the online location under the same id. The offline copy is
        /// deleted by the caller, and only after this copy succeeded.
        /// </summary>
        private async Task RestoreWorkOrderDocumentOfflineToOnlineAsync(WorkOrderDocument document, Notification results)
        {
            using (DocumentContent content = await _fileRepository.OpenFileAsync(document.UserProfileConnectionId.Value, FileLocation.WorkOrderDocumentsOffline, document.Id.Value, results).ConfigureAwait(false))
            {
                // The stream is opened only when opening the file reported no errors.
                if (results.IsValid())
                {
                    using (Stream stream = await content.OpenAsync(FileAccess.Read, CancellationToken.None).ConfigureAwait(false))
                    {
                        SaveFileResult saveResult = await _fileRepository.SaveFileAsync(document.UserProfileConnectionId.Value, FileLocation.WorkOrderDocumentsOnline, document.Id.Value, stream).ConfigureAwait(false);
                        results.AddRange(saveResult.Notification);
                    }
                }
            }
        }

        /// <summary>
        /// Builds an entry for the document's work order at the current time with a fresh Guid and
        /// saves it, adding any errors to results. Every call in this class omits the GPS text, so
        /// it stays null.
        /// </summary>
        private void SaveDocumentChangeLogEntry(IDbConnection connection, WorkOrderDocument workOrderDocument, Notification results, ChangeType changeType, string gpsPositionWellKnownText = null)
        {
            WorkOrderChangeLogEntry loggedDocumentChange = new WorkOrderChangeLogEntry(workOrderDocument.ParentId.Value, changeType, SystemTime.Now(), workOrderDocument.Id, Guid.NewGuid(), gpsPositionWellKnownText);

            _changeLogRepository.SaveWorkOrderChangeLogEntry(connection, loggedDocumentChange, results);
        }
    }
}
