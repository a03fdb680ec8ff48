/*
 * Downloads one document with the service registered under its classification name, stores the
 * content through the given handler and records each stage in a DocumentDownloadTaskProgress.
 * StartAsync does the work on a thread-pool thread with a cancellation source that Cancel can
 * trigger, then reloads and saves the context's user profile connection. Progress publishes each
 * state change, and that is how other code learns the outcome of a run started with Start.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.Services;

namespace VelnoVel.Mobile.WorkManager.Tasks
{
    public class DocumentDownloadTask : IDocumentDownloadTask
    {
        #region Constructors

        public DocumentDownloadTask(DownloadDocumentRequest downloadDocumentRequest)
        {
            Check.ArgumentNotNull(downloadDocumentRequest, nameof(downloadDocumentRequest));

            DownloadDocumentRequest = downloadDocumentRequest;
            Progress = new DocumentDownloadTaskProgress(DownloadDocumentRequest, DownloadProcessStatus.ToDownload);
        }

        #endregion

        #region Implementation of IDocumentDownloadTask

        public DownloadDocumentRequest DownloadDocumentRequest { get; }
        public DocumentDownloadTaskProgress Progress { get; }

        public void Cancel()
        {
            CancelTokenSource?.Cancel();
        }

        public void Start(ISaveServerDocumentContentHandler saveServerContentHandler, IOperationContext<WorkManagerContext> context)
        {
            // The returned task is not awaited, so its Notification is not passed back to the
            // caller; the result is seen only through Progress updates.
            StartAsync(saveServerContentHandler, context);
        }

        private CancellationTokenSource CancelTokenSource { get; set; }

        public async Task<Notification> StartAsync(ISaveServerDocumentContentHandler saveServerContentHandler, IOperationContext<WorkManagerContext> context)
        {
            var offlineStore = Mxp.IoC.Resolve<IOfflineStore>();

            // A fresh source once the previous one was cancelled so a cancellation from an earlier
            // run does not affect this one; otherwise a running download keeps its source.
            if (CancelTokenSource == null || CancelTokenSource.IsCancellationRequested)
            {
                CancelTokenSource = new CancellationTokenSource();
            }

            // The source's token is also passed to Task.Run, so if it is already cancelled when
            // the run is queued, the awaited task is cancelled instead of returning results.
            var notification = await Task.Run(async () =>
            {
                var results = new Notification();

                try
                {
                    if (Progress.DownloadStatus == DownloadProcessStatus.ToDownload)
                    {
                        Progress.Start();

                        var downloader = Mxp.IoC.ResolveByName<IDocumentDownloadService>(DownloadDocumentRequest.Classification.ToString());

                        var file = await downloader.DownloadDocumentFileAsync(DownloadDocumentRequest, CancelTokenSource.Token, new Progress<BytesProgress>(PublishProgressUpdate), results, context);

                        if (!results.IsValid())
                        {
                            Progress.Error(results.ToString());
                        }

                        // Progress.Cancel acts only while the status is Downloading, so after an
                        // Error above has reset the status, cancelling changes nothing more.
                        if (CancelTokenSource.IsCancellationRequested)
                        {
                            Progress.Cancel();
                        }
                        else if (results.IsValid())
                        {
                            var inputStream = await file.OpenAsync(FileAccess.Read, CancelTokenSource.Token);

                            // Store
                            await using (inputStream)
                            {
                                results.AddRange(await saveServerContentHandler.SaveDocumentContentFromServerAsync(DownloadDocumentRequest.UserProfileConnectionId.Value, DownloadDocumentRequest.OfflineStoreId.Value, inputStream));
                            }

                            if (results.IsValid())
                            {
                                // All three steps run in this order: FileStored sets the
                                // Downloaded status, and Complete then releases the file
                                // reference.
                                Progress.FileDownloaded(file);
                                Progress.FileStored();
                                Progress.Complete();
                            }
                        }

                        // Cleanup temp locations, if any.
                        await file.DeleteAsync();
                    }
                }
                catch (Exception ex)
                {
                    Mxp.Logger.Error(ex, "DownloadDocumentTask: Failed to download document");
                    Progress.Error(AppResources.MessageDownloadGeneralError);
                    // The exception is logged, shown through Progress with a general message, and
                    // handed to the context, which can add items to results.
                    context.HandleOperationException("DocumentDownloadTask", ex, results);
                }
                
                return results;
            }, CancelTokenSource.Token);

            var taskNotification = notification;
            // Runs after every download attempt, failed or cancelled ones too; fetch problems go
            // into the same notification, because taskNotification refers to it.
            var fetchedProfile = await offlineStore.UserProfileConnections.FetchUserProfileConnectionAsync(context.Data.UserProfileConnectionId, taskNotification);

            if (fetchedProfile != null)
            {   
                // Save profile
                notification.AddRange(await context.SaveAsync(fetchedProfile));
            }

            return notification;
        }
        #endregion

        #region Private Methods

        private void PublishProgressUpdate(BytesProgress bytesProgress)
        {
            Progress.BytesDownloaded(bytesProgress);
        }

        #endregion
    }
}
