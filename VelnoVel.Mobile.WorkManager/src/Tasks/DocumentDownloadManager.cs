/*
 * Keeps at most one DocumentDownloadTask per offline-store document id in a list guarded by
 * _syncRoot, so repeated requests for a document share one task. StartDownload creates or reuses
 * the task and starts it, CancelDownload and GetDownloadProgress look it up, and a progress event
 * reporting a download no longer in progress removes the task. After removal, a later
 * StartDownload builds a fresh task.
 */
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Plugin.Messenger;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;

namespace VelnoVel.Mobile.WorkManager.Tasks
{
    public class DocumentDownloadManager : IDocumentDownloadManager
    {
        #region Fields

        private readonly object _syncRoot = new object();

        #endregion

        #region Constructors and Destructors

        public DocumentDownloadManager(ISaveServerDocumentContentHandler saveDocumentContentHandler)
        {
            _downloadTasks = new List<DocumentDownloadTask>();
            _saveDocumentContentHandler = saveDocumentContentHandler;
            // The token is stored in a field because an MvvmCross messenger subscription lasts
            // only while its token is kept alive.
            _downloadStatusUpdate = Mxp.Messenger.Subscribe<DocumentDownloadProgressUpdateEvent>(OnDocumentDownloadProgressUpdate);
        }

        #endregion

        #region Implementation of IDocumentDownloadManager

        public void CancelDownload(int offlineStoreDocumentId)
        {
            lock (_syncRoot)
            {
                var downloadTask = FindDownloadTask(offlineStoreDocumentId);
                if (downloadTask != null)
                {
                    downloadTask.Cancel();
                }
            }
        }

        public DocumentDownloadTaskProgress GetDownloadProgress(int offlineStoreDocumentId)
        {
            lock (_syncRoot)
            {
                var downloadTask = FindDownloadTask(offlineStoreDocumentId);
                return downloadTask?.Progress;
            }
        }

        public void StartDownload(WorkOrderDocument document, IOperationContext<WorkManagerContext> context)
        {
            Check.ArgumentNotNull(document, nameof(document));

            DocumentDownloadTask downloadTask;
            lock (_syncRoot)
            {
                // The lookup uses document.Id.Value and matches it against each queued request's
                // OfflineStoreId; lookup and insertion share one lock so two callers cannot add
                // the same document twice.
                downloadTask = FindDownloadTask(document.Id.Value);
                if (downloadTask == null)
                {
                    downloadTask = new DocumentDownloadTask(document.AsDownloadDocument());
                    _downloadTasks.Add(downloadTask);
                }
            }

            downloadTask.Start(_saveDocumentContentHandler, context);
        }

        #endregion

        #region Providers

        private void CompleteDownloadTask(int documentId)
        {
            lock (_syncRoot)
            {
                var downloadTask = FindDownloadTask(documentId);
                if (downloadTask != null)
                {
                    _downloadTasks.Remove(downloadTask);
                }
            }
        }

        /// <summary>
        /// Reads _downloadTasks without locking, so every caller holds _syncRoot first.
        /// </summary>
        private DocumentDownloadTask FindDownloadTask(int offlineStoreDocumentId)
        {
            return _downloadTasks.FirstOrDefault(d => d.DownloadDocumentRequest.OfflineStoreId == offlineStoreDocumentId);
        }

        #endregion

        #region Private Methods

        private void OnDocumentDownloadProgressUpdate(DocumentDownloadProgressUpdateEvent @event)
        {
            // Updates that still report progress are ignored; any other update frees the document
            // id for a new download.
            if (!@event.Args.IsInProgress)
            {
                CompleteDownloadTask(@event.Args.DocumentId);
            }
        }

        #endregion

        #region Fields

        private readonly List<DocumentDownloadTask> _downloadTasks;
        private MvxSubscriptionToken _downloadStatusUpdate;
        private readonly ISaveServerDocumentContentHandler _saveDocumentContentHandler;

        #endregion
    }
}
