/*
 * Pushes locally recorded work-order changes to the server and pulls server-side changes down in
 * batches. SyncOfflineChangesAsync walks each package's change log in order and hands every entry
 * to UploadChangeLogEntry, which picks a feedback-service call by change type. It then confirms or
 * fails that entry through the offline store's sync mediator. SyncServerChangesAsync first makes
 * sure a sync profile URL exists, then loops: fetch a batch with retries, pass it to the downloads
 * command, and confirm receipt by deleting the batch on the server. Both public methods hold the
 * same instance-level AsyncLock around their main loops. Errors are gathered in Notification
 * objects and reported through ISyncResult; only cancellation is allowed to escape.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Polly;
using RestSharp.Portable;
using VelnoVel.Core;
using VelnoVel.Core.Net.Http;
using VelnoVel.Core.Net.Http.Formatting;
using VelnoVel.Core.Net.Http.Hypermedia;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.Core.Threading;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Plugins.Auth;
using VelnoVel.Mobile.Plugins.Network;
using VelnoVel.Mobile.Plugins.Network.Http;
using VelnoVel.Mobile.Plugins.Pdf;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Features;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Pdf;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.Services;
using VelnoVel.Mobile.WorkManager.WebApi;

namespace VelnoVel.Mobile.WorkManager.Sync
{
    public class WorkOrderSyncService : IWorkOrderSyncService
    { 
        public SyncSettings Settings { get; set; }
       
        /// <summary>
        /// Maximum number of records asked for in one download batch; it is sent as the "limit" URL
        /// segment in FetchSyncDataAsync.
        /// </summary>
        private const short SyncServiceBatchLimit = 300;

        private readonly IExpressFeedbackService _feedbackService;
        private readonly IAppHypermedia _hypermedia;
        private readonly IOfflineStore _offlineStore;
        private readonly ISyncServerDownloadsCommand _syncDownloadsCommand;
        /// <summary>
        /// Provides the retry count and the per-attempt delay increment used by the Polly policy in
        /// FetchSyncDataAsync.
        /// </summary>
        private readonly ISyncRetrySettings _syncRetrySettings;
        /// <summary>
        /// Handles the server insert for Create change-log entries, which need more than a single
        /// feedback-service call.
        /// </summary>
        private readonly IWorkOrderCreateSyncService _workOrderCreateSyncService;
        /// <summary>
        /// Used only in UploadWorkOrderDocument, to re-render sign-off PDFs when delayed sign-off
        /// is enabled.
        /// </summary>
        private readonly IPdfWorkOrderWithDetailsRenderer _workOrderRenderer;
        /// <summary>
        /// Shared by the upload and download loops, so on one service instance a download batch is
        /// never processed while an upload pass is running, and the reverse.
        /// </summary>
        private readonly AsyncLock _syncLock = new AsyncLock();
        
        public WorkOrderSyncService
        (
            IOfflineStore offlineStore, 
            IExpressFeedbackService feedbackService, 
            IAppHypermedia hypermedia,
            ISyncRetrySettings syncRetrySettings,
            ISyncServerDownloadsCommand syncDownloadsCommand,
            IWorkOrderCreateSyncService workOrderCreateSyncService,
            IPdfWorkOrderWithDetailsRenderer workOrderRenderer
        )
        {
            Check.ArgumentNotNull(offlineStore, nameof(offlineStore));
            Check.ArgumentNotNull(feedbackService, nameof(feedbackService));
            Check.ArgumentNotNull(hypermedia, nameof(hypermedia));
            Check.ArgumentNotNull(syncDownloadsCommand, nameof(syncDownloadsCommand));
            Check.ArgumentNotNull(workOrderCreateSyncService, nameof(workOrderCreateSyncService));
            
            _offlineStore = offlineStore;
            _feedbackService = feedbackService;
            _hypermedia = hypermedia;
            _syncRetrySettings = syncRetrySettings;
            _syncDownloadsCommand = syncDownloadsCommand;
            _workOrderCreateSyncService = workOrderCreateSyncService;
            _workOrderRenderer = workOrderRenderer;
        }

        /// <summary>
        /// Uploads the packages in order. Within a package, change-log entries are sent one at a
        /// time, and processing of that package stops at the first failure. syncDocuments controls
        /// whether document content and temporary documents are uploaded. One upload or issue count
        /// is recorded per package, not per entry.
        /// </summary>
        public async Task SyncOfflineChangesAsync(IList<WorkOrderSyncPackage> workOrderSyncPackages, bool syncDocuments, CancellationToken cancellationToken, ISyncResult syncResult, IOperationContext<WorkManagerContext> context)
        {
            try
            {
                // The lock is held for the whole pass over all packages, so a concurrent
                // SyncServerChangesAsync waits until every package has been tried or an exception
                // ends the pass.
                using (await _syncLock.LockAsync())
                {
                    Logger.Debug($"Sync: Attempt upload of work order pacakges: {workOrderSyncPackages.Count}");

                    foreach (var syncPackage in workOrderSyncPackages)
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        // Collects the notifications of every entry in this package. Its validity
                        // at the end decides whether the package counts as uploaded or as an
                        // issue.
                        var results = new Notification();

                        foreach (var changeLogEntry in syncPackage.ChangeLog)
                        {
                            cancellationToken.ThrowIfCancellationRequested();

                            Logger.Debug($"Sync: Uploading Change={changeLogEntry.Change}, Work Order={syncPackage.WorkOrder.Code}");

                            var uploadResult = await UploadChangeLogEntry(changeLogEntry, syncPackage, syncDocuments, context);

                            // Added before the skip check, so messages from a skipped entry still
                            // count toward the package result.
                            results.AddRange(uploadResult.Notification);
                            
                            // A skipped entry is neither confirmed nor failed in the store, and
                            // the loop moves on to the next entry in the same package.
                            if (uploadResult.ChangeSkipped)
                            {
                                continue;
                            }
                            
                            // The store is told the entry was accepted only after the server call
                            // succeeded. The out-of-range flag from the upload result is passed
                            // along with it.
                            if (uploadResult.Notification.IsValid())
                            {
                                uploadResult.Notification.AddRange(await _offlineStore.SyncRepositoryMediator.ConfirmUploadAsync(
                                    context.Data.UserProfileConnectionId,  changeLogEntry, syncPackage, uploadResult.WorkOrderOutOfRange));
                            }

                            // This checks again because ConfirmUploadAsync may have added failures
                            // to the same notification.
                            if (uploadResult.Notification.IsValid())
                            {
                                Logger.Debug($"Sync: Uploading Change={changeLogEntry.Change}, Work Order={syncPackage.WorkOrder.Code}, SnapshotId={changeLogEntry.SnapshotId} - Success");

                                // A successful Create ends this package's loop, so any later
                                // entries in it are not sent during this pass.
                                if (changeLogEntry.Change == ChangeType.Create)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                // The joined error text is stored against the entry by
                                // FailUploadAsync so it can be shown later.
                                string errorMessages = uploadResult.Notification.ToStringWithLineFeeds();

                                await _offlineStore.SyncRepositoryMediator.FailUploadAsync(
                                    context.Data.UserProfileConnectionId, changeLogEntry, errorMessages);

                                Logger.Debug($"Sync: Uploading Change={changeLogEntry.Change}, Work Order={syncPackage.WorkOrder.Code}, SnapshotId={changeLogEntry.SnapshotId} - Failed: {errorMessages}");

                                // Later entries of this package are not tried after a failure,
                                // because they may depend on the one that failed. Other packages
                                // still run.
                                break;
                            }
                        }

                        LogUploadProgress(SyncProgressRecordType.WorkOrders, results, syncResult);
                        
                        if (!results.IsValid())
                        {
                            // Package-level failures are reported without stopping the outer loop,
                            // so the remaining packages are still uploaded.
                            FailSyncUpload(results, syncResult);
                        }
                    }
                } // sync lock
            }
            catch (Exception ex) when (NotCanceled(ex))
            {
                // An exception from any package ends the whole pass, and the packages not yet
                // reached are left untouched. The NotCanceled filter lets cancellation propagate
                // to the caller instead.
                FailSyncUpload(ex, syncResult);
            }
        }

        /// <summary>
        /// Downloads server changes until the server returns an empty batch or an error occurs. If
        /// the connection has no sync profile URL yet, one is created first. The final outcome is
        /// persisted as a DownloadSave error entry, or that entry is cleared.
        /// </summary>
        public async Task SyncServerChangesAsync(CancellationToken cancellationToken, ISyncResult syncResult, IOperationContext<WorkManagerContext> context)
        {
            var results = new Notification();

            // No profile URL means no profile exists yet. A 404 in HandleRetryPolicyException
            // clears the URL, so the profile is recreated on the next run.
            if (string.IsNullOrEmpty(context.Data.UserProfileConnectionSyncProfileUrl))
            {
                var newSyncUrl = await CreateSyncProfile(context, results);

                // The new URL is stored only if creation added no errors and the server returned a
                // non-empty ResourceId.
                if (results.IsValid() && !string.IsNullOrEmpty(newSyncUrl))
                {
                    context.Data.UpdateSyncUrl(newSyncUrl);
                }
            }

            try
            {
                // If profile creation failed, no download is attempted and execution goes straight
                // to error reporting.
                if (results.IsValid())
                {
                    using (await _syncLock.LockAsync())
                    {
                        var checkForData = true;

                        // Each iteration handles one batch of up to SyncServiceBatchLimit records.
                        while (checkForData)
                        {
                            cancellationToken.ThrowIfCancellationRequested();

                            var syncBatch =
                                await FetchSyncDataAsync(context, syncResult, results);

                            // A null batch, a batch with no records, or an error from the fetch
                            // ends the loop. This is the normal way the loop finishes once the
                            // server has nothing left.
                            if (syncBatch == null || syncBatch.BatchSize <= 0 || !results.IsValid())
                            {
                                break;
                            }

                            checkForData = syncBatch.BatchSize > 0;

                            // The command applies the downloaded records locally and reports
                            // progress through syncResult.
                            var commandResult = await _syncDownloadsCommand.ExecuteAsync(
                                new SyncServerDownloadsContext(syncBatch, syncResult, context));

                            results.AddRange(commandResult.Notification);

                            // The server is told the batch was received only after it was applied
                            // without errors. Otherwise the batch is not deleted, so the server
                            // can offer it again on a later fetch.
                            if (results.IsValid())
                            {
                                await ConfirmReceiveSyncRecordsWithServer(syncBatch.ConfirmBatchUrl, context);
                            }
                        }
                    }
                }
            }
            catch (Exception ex) when (NotCanceled(ex))
            {
                // Catches exceptions from the fetch, the command, or the confirmation (which
                // throws MxpException on failure) and turns them into entries in results.
                context.HandleOperationException("WorkOrderSyncService.SyncServerChangesAsync", ex, results);
            }

            if (results.IsValid())
            {
                // A clean download clears any earlier DownloadSave error stored for this
                // connection.
                await _offlineStore.Errors.DeleteErrorsAsync(ErrorPathBuilder.ForGeneral(context.Data.UserProfileConnectionId), ErrorType.DownloadSave);
            }
            else
            {
                // When the connection was invalidated, for example after a 401 in
                // CreateSyncProfile or in the retry handler, the error is filed under the
                // authentication path instead of the general one.
                var path =
                    context.Data.UserProfileConnectionValid
                        ? ErrorPathBuilder.ForGeneral(context.Data.UserProfileConnectionId)
                        : ErrorPathBuilder.ForAuthentication(context.Data.UserProfileConnectionId);
                
                await _offlineStore.Errors.SaveErrorAsync(path, ErrorType.DownloadSave, results.ToStringWithLineFeeds());
                FailSyncDownload(results, syncResult);
            }
        }
        
        /// <summary>
        /// Resolved from the platform on each access. Every REST client below is created from it
        /// and disposed after use.
        /// </summary>
        private IWebApiFactory WebApi => Platform.WebApi();

        /// <summary>
        /// Used as an exception filter so that OperationCanceledException and its subclasses, such
        /// as TaskCanceledException, are not swallowed by the catch blocks.
        /// </summary>
        private static bool NotCanceled(Exception e)
        {
            return !(e is OperationCanceledException);
        }

        /// <summary>
        /// Rewrites every item's message in place and returns the same Notification instance. For
        /// example, a Start entry with message "X" becomes "{UploadFailedWhileAttemptingTo}
        /// '{lookup of Start}' - X". It applies to all items, whatever their severity.
        /// </summary>
        private Notification AddChangeTypeContext(ChangeType changetype, Notification results)
        {
            var context = ChangeTypeStrings.Lookup(changetype);
            foreach (var notificationItem in results)
            {
                var message = $"{AppResources.UploadFailedWhileAttemptingTo} '{context}'" + " - " + notificationItem.Message;
                notificationItem.Message = message;
            }

            return results;
        }

        /// <summary>
        /// Acknowledges a processed batch by sending DELETE to its confirm link. A null link means
        /// nothing needs confirming. Any failure is thrown as MxpException, so the caller's catch
        /// turns it into a download error.
        /// </summary>
        private async Task ConfirmReceiveSyncRecordsWithServer(IHypermediaRef confirmSyncBatchLink, IOperationContext<WorkManagerContext> context)
        {
            if (confirmSyncBatchLink == null)
            {
                return;
            }

            Logger.Debug("Sync: Confirming Download of batch");

            using (var api = WebApi.CreateAuthRestClient(context.AsAuthOperation()))
            {
                HttpNotificationMobileContainer container;

                try
                {
                    var request = (RestRequest) RequestBuilder
                        .CreateFor(confirmSyncBatchLink.Href, HttpMethod.Delete);
                    
                    container = 
                        await api.Delete(request);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Sync: Confirm Batch failed");
                    
                    // The new exception carries the original message and the original's inner
                    // exception.
                    throw new MxpException(ex.Message, ex.InnerException);
                }

                // This covers the case where the request completed but the container reports a
                // failed response.
                if (!container.IsValid())
                {
                    Logger.Error(
                        $"Sync: Confirm Batch failed: {container.GetFailureMessage()}");
                    
                    throw new MxpException(container.GetFailureMessage());
                }
            }
        }

        /// <summary>
        /// Asks the server to create a sync profile and returns the new profile's URL, taken from
        /// the first "ResourceId" response header. It returns null on any failure, with the reason
        /// added to results.
        /// </summary>
        private async Task<string> CreateSyncProfile(
            IOperationContext<WorkManagerContext> context, Notification results)
        {
            string syncUrl = null;

            Logger.Info("Sync: Create Profile from server");

            await Insights.Track("SyncCreateProfile");

            using (var restClient = WebApi.CreateAuthRestClient(context.AsAuthOperation()))
            {
                try
                {
                    var request =
                        (RestRequest) RequestBuilder.CreateFor
                        (
                            await _hypermedia.CreateSyncProfileAction(
                                context.Data.ServerUrl,
                                context.Data.ServerConnectionName)
                        );
                    
                    var response = await restClient.Execute(request);

                    if (response.IsSuccess)
                    {
                        syncUrl = response.Headers.GetValues("ResourceId").FirstOrDefault();
                    }
                    else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // On 401 the user profile connection is marked invalid.
                        // SyncServerChangesAsync then files the error under the authentication
                        // path.
                        context.Data.InvalidateUserProfileConnection();

                        results.Add(new NotificationItem($"{AppResources.SyncProgressStatusFailed} - {AppResources.Unauthorised}"));
                    }
                    else
                    {
                        results.Add(new NotificationItem($"{AppResources.SyncProgressStatusFailed}: {response.StatusDescription}"));
                    }

                    // Failed responses are logged here in addition to the message already added to
                    // results in the branches above.
                    if (!response.IsSuccess)
                    {
                        Logger.Error("Sync Create Sync Profile Failed: {0}", response.StatusDescription);
                    }
                }
                catch (Exception ex)
                {
                    // Transport or lookup exceptions are converted into notifications, so the
                    // caller only needs to check results.
                    context.HandleOperationException("WorkOrderSyncService.CreateSyncProfile", ex, results);
                }
            }

            return syncUrl;
        }

        /// <summary>
        /// Reports an exception-based failure. It is always logged, but syncResult is failed only
        /// when the app reports itself as started.
        /// </summary>
        private void FailSync(Exception ex, bool download, ISyncResult syncResult)
        {
            var mode = download ? "Sync Download" : "Sync Upload";

            Logger.Error($"Sync: {mode} failed! App Started={Mxp.App.IsStarted}", ex);

            if (Mxp.App.IsStarted)
            {
                syncResult.Fail(Notification.Failure(ex.Message));
            }
        }

        /// <summary>
        /// Reports a notification-based failure. Unlike the exception overload, syncResult is
        /// always failed.
        /// </summary>
        private void FailSync(Notification failure, bool download, ISyncResult syncResult)
        {
            var mode = download ? "Sync Download" : "Sync Upload";

            Logger.Error($"Sync: {mode} failed! App Started={Mxp.App.IsStarted}, Error={failure.ToString(",")}");

            syncResult.Fail(failure);
        }


        private void FailSyncDownload(Notification failures, ISyncResult syncResult)
        {
            FailSync(failures, true, syncResult);
        }

        private void FailSyncUpload(Exception ex, ISyncResult syncResult)
        {
            FailSync(ex, false, syncResult);
        }

        private void FailSyncUpload(Notification failures, ISyncResult syncResult)
        {
            FailSync(failures, false, syncResult);
        }

        /// <summary>
        /// Fetches one download batch. Transient errors are retried according to
        /// _syncRetrySettings. It returns null if nothing could be fetched, and an invalid results
        /// also fails syncResult.
        /// </summary>
        private async Task<SyncBatch> FetchSyncDataAsync(
            IOperationContext<WorkManagerContext> context, ISyncResult syncResult, Notification results)
        {
            SyncBatch retSyncBatch = null;

            try
            {
                var syncProfileDataLink = await _hypermedia.GetSyncProfileDataLink(
                    context.Data.ServerUrl, context.Data.ServerConnectionName);

                // The profile URL and the batch limit fill the link's URL template. For example,
                // the limit segment becomes 300.
                var request = (RestRequest) RequestBuilder.CreateFor(syncProfileDataLink)
                    .AddUrlSegment("syncProfileId", context.Data.UserProfileConnectionSyncProfileUrl)
                    .AddUrlSegment("limit", SyncServiceBatchLimit);

                // Each retry waits retryAttempt × DownloadRetryIncrement seconds. With an
                // increment of 5 and a count of 3, the waits are 5, 10 and 15 seconds. If
                // HandleRetryPolicyException returns false, or the retries run out, the last
                // exception propagates.
                retSyncBatch = await Policy
                    .Handle<Exception>(exception =>
                            HandleRetryPolicyException(context, exception, request.Resource, results))
                    .WaitAndRetryAsync(
                        _syncRetrySettings.DownloadRetryCount,
                        retryAttempt =>
                            TimeSpan.FromSeconds(retryAttempt*_syncRetrySettings.DownloadRetryIncrement))
                    .ExecuteAsync<SyncBatch>(async () =>
                    {
                        // A fresh warnings collection for each attempt, so warnings from a failed
                        // attempt do not leak into the next one.
                        var warnings = new Notification();

                        using (var restClient = WebApi.CreateAuthRestClient(context.AsAuthOperation()))
                        {
                            var syncBatch = await restClient.GetSyncBatch(request, warnings);

                            retSyncBatch = syncBatch;

                            // A null batch with warnings is treated as a failed attempt and thrown
                            // so the policy retries. A null batch without warnings is returned,
                            // which ends the download loop.
                            if (retSyncBatch == null && warnings.Count > 0)
                            {
                                throw new MxpException(
                                    string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                        AppResources.MessageDownloadSyncRetryFail, warnings.ToString()));
                            }

                            return retSyncBatch;
                        }
                    });
            }
            catch (MxpRestResponseException mrrEx)
            {
                // Only REST response exceptions are handled here. Other exceptions, including the
                // MxpException thrown above once retries run out, go up to SyncServerChangesAsync.
                Logger.Error("WorkOrderSyncService.FetchSyncDataAsync failed with notification " + mrrEx.Notification?.ToString());

                context.HandleOperationException("WorkOrderSyncService.FetchSyncDataAsync failed.", mrrEx, results);
            }
            
            // Any failure recorded by the retry handler or the catch above is reported to
            // syncResult immediately.
            if (!results.IsValid())
            {
                syncResult.Fail(results);
            }

            return retSyncBatch;
        }

        /// <summary>
        /// The retry predicate for FetchSyncDataAsync: it returns true to retry. Exceptions that
        /// are not REST responses, and REST statuses other than 401 and 404, are always retried.
        /// hostUrl is the request's resource and is used only for logging.
        /// </summary>
        private bool HandleRetryPolicyException(
            IOperationContext<WorkManagerContext> context,
            Exception exception,
            string hostUrl,
            Notification results)
        {
            var retryOperation = true;

            Logger.Warn(exception, GetType().Name + ": FetchSyncDataAsync " + hostUrl +
                                   " failed with: " + exception.ToString());
            var ex = exception as MxpRestResponseException;

            if (ex != null)
            {
                // An unauthorized response cannot succeed on retry, so the connection is
                // invalidated and retrying stops.
                if (ex.Response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    retryOperation = false;

                    context.Data.InvalidateUserProfileConnection();
                }

                // A missing profile is cleared so that the next SyncServerChangesAsync creates a
                // new one. A user-facing message is added and retrying stops.
                if (ex.Response.StatusCode == HttpStatusCode.NotFound)
                {
                    context.Data.UpdateSyncUrl(null);

                    results.Add(new NotificationItem(AppResources.MessageSyncProfileNotFound));

                    retryOperation = false;
                }
            }

            return retryOperation;
        }

        /// <summary>
        /// Records one count per call: an upload when the notification is valid, otherwise an
        /// issue.
        /// </summary>
        private void LogUploadProgress(SyncProgressRecordType recordType, Notification result, ISyncResult syncResult)
        {
            if (result.IsValid())
            {
                syncResult.IncrementUpload(recordType);
            }
            else
            {
                syncResult.IncrementIssues(recordType);
            }
        }

        // ReadWorkOrder

        private async Task<Notification> ReadWorkOrder(long workOrderId, DateTime workReadOn, string gpsPosition, IOperationContext<WorkManagerContext> context)
        {
            // Callers pass the work order's server id, not its local id.
            return await _feedbackService.ReadWorkOrderAsync(workOrderId, workReadOn, gpsPosition, context);
        }

        private async Task<Notification> PauseWorkOrder(long workOrderId, DateTime workPausedOn, string gpsPosition, string reason, IOperationContext<WorkManagerContext> context, long? preconfiguredReasonServerId)
        {
            return await _feedbackService.PauseAsync(workOrderId, workPausedOn, gpsPosition, reason, context, preconfiguredReasonServerId);
        }

        private async Task<Notification> ResumeWorkOrder(long workOrderId, DateTime workResumedOn, string gpsPosition, IOperationContext<WorkManagerContext> context)
        {
            return await _feedbackService.ResumeWorkOrderAsync(workOrderId, workResumedOn, gpsPosition, context);
        }

        /// <summary>
        /// Renames a document on the server using its version and current file name. If the rename
        /// fails, a message naming the file is appended.
        /// </summary>
        private async Task<Notification> SaveRenameDocumentToServer(long workOrderId, int documentId, IOperationContext<WorkManagerContext> context)
        {
            Logger.Debug("Sync: Uploading Rename of document...");

            var results = new Notification();

            var document = await _offlineStore.Documents.FetchWorkOrderDocumentAsync(documentId, results);
            // DocumentLink documents are known to the server by their standard record file id.
            // All other documents are known by their own server id.
            var serverId = document.Classification == DocumentClassification.DocumentLink
                ? document.StandardDocumentRecordFileId.Value
                : document.ServerId.Value;

            // Sends the document's version and file name exactly as stored locally, so the server
            // receives the latest local rename.
            results.AddRange(await _feedbackService.RenameWorkOrderAttachmentAsync(workOrderId, serverId, document.Version, document.FileName, context));

            if (!results.IsValid())
            {
                results.Add(new NotificationItem($"{AppResources.MessageSyncUploadDocumentFailed} - {document.FileName}"));
            }

            return results;
        }

        /// <summary>
        /// Sends the whole work order rather than a single status change.
        /// </summary>
        private async Task<Notification> SaveWorkOrder(WorkOrder workOrder, IOperationContext<WorkManagerContext> context)
        {
            return await _feedbackService.SaveWorkOrderAsync(workOrder, context);
        }

        private async Task<Notification> SignOffWorkOrder(long workOrderId, DateTime signedOffOn, string gpsPosition, IOperationContext<WorkManagerContext> context)
        {
            return await _feedbackService.SignoffAsync(workOrderId, signedOffOn, gpsPosition, context);
        }

        private async Task<Notification> StartWorkOrder(long workOrderId, DateTime workStartedOn, string gpsPosition, string reason, IOperationContext<WorkManagerContext> context, long? preconfiguredReasonServerId, BarcodeInputMethodType? barcodeInputMethod)
        {
            return await _feedbackService.StartAsync(workOrderId, workStartedOn, gpsPosition, reason, context, preconfiguredReasonServerId, barcodeInputMethod);
        }

#region Tasks and Spares Methods

        /// <summary>
        /// Maps the entry's local task id to the task's server id through the package's task list.
        /// If no task matches, reading ServerId throws a NullReferenceException.
        /// </summary>
        private async Task<Notification> StartWorkTask(long workOrderServerId, WorkOrderSyncPackage syncPackage, WorkOrderChangeLogEntry changeLogEntry, IOperationContext<WorkManagerContext> context)
        {
            Logger.Debug(string.Format("Sync: Uploading start work task ..."));

            var serverTaskId = syncPackage.Tasks.FirstOrDefault(x => x.Id == changeLogEntry.TaskId.Value).ServerId;

            return await _feedbackService.StartWorkTaskAsync( 
                workOrderServerId,
                serverTaskId, 
                changeLogEntry.ChangeDate.Value, 
                changeLogEntry.GpsPosition, 
                changeLogEntry.ChangeReason, 
                context, 
                changeLogEntry.PreconfiguredReasonServerId,
                changeLogEntry.BarcodeInputMethod);
        }

        #endregion Tasks and Spares Methods

        private async Task<Notification> StopWorkOrder(long workOrderId, DateTime workStoppedOn, string gpsPosition, IOperationContext<WorkManagerContext> context)
        {
            return await _feedbackService.StopAsync(workOrderId, workStoppedOn, gpsPosition, context);
        }

        private async Task<Notification> SubmitWorkOrder(long workOrderId, DateTime workSubmittedOn, string gpsPosition, IOperationContext<WorkManagerContext> context)
        {
            return await _feedbackService.SubmitWorkOrderAsync(workOrderId, workSubmittedOn, gpsPosition, context);
        }

        /// <summary>
        /// Dispatches one change-log entry to the matching server call and wraps the outcome in an
        /// UploadResult. Most cases prefix their messages with the change type through
        /// AddChangeTypeContext. Only SaveDocumentContent, when documents are not being uploaded,
        /// produces a skipped result.
        /// </summary>
        private async Task<UploadResult> UploadChangeLogEntry(
            WorkOrderChangeLogEntry changeLogEntry, 
            WorkOrderSyncPackage syncPackage, 
            bool uploadDocuments,
            IOperationContext<WorkManagerContext> context)
        {
            var results = new Notification();

            var workOrder = syncPackage.WorkOrder;
            
            Logger.Debug($"Sync: Uploading Changelog Entry {changeLogEntry.Change}");

            // Every branch except Create reads workOrder.ServerId.Value, so an entry for a work
            // order that was never created on the server would fail here.
            Check.Assert(
                changeLogEntry.Change == ChangeType.Create || workOrder.ServerId.HasValue, 
                () => "Unless creating a work order, the server id must be set on the work order when uploading changes");

            switch (changeLogEntry.Change)
            {
                case ChangeType.Read:
                    results.AddRange(await ReadWorkOrder(workOrder.ServerId.Value, 
                        changeLogEntry.ChangeDate.Value, changeLogEntry.GpsPosition, context));
                    return UploadResult.Build(AddChangeTypeContext(changeLogEntry.Change, results));
                case ChangeType.Start:
                    results.AddRange(await StartWorkOrder(workOrder.ServerId.Value, 
                        changeLogEntry.ChangeDate.Value, changeLogEntry.GpsPosition, 
                        changeLogEntry.ChangeReason, 
                        context,
                        changeLogEntry.PreconfiguredReasonServerId,
                        changeLogEntry.BarcodeInputMethod));
                    return UploadResult.Build(AddChangeTypeContext(changeLogEntry.Change, results));
                case ChangeType.Stop:
                    results.AddRange(await StopWorkOrder(workOrder.ServerId.Value, 
                        changeLogEntry.ChangeDate.Value, changeLogEntry.GpsPosition, context));
                    return UploadResult.Build(AddChangeTypeContext(changeLogEntry.Change, results));
                case ChangeType.Pause:
                    results.AddRange(await PauseWorkOrder(workOrder.ServerId.Value, 
                        changeLogEntry.ChangeDate.Value, 
                        changeLogEntry.GpsPosition, 
                        changeLogEntry.ChangeReason, 
                        context,
                        changeLogEntry.PreconfiguredReasonServerId));
                    return UploadResult.Build(AddChangeTypeContext(changeLogEntry.Change, results));
                case ChangeType.Resume:
                    results.AddRange(await ResumeWorkOrder(workOrder.ServerId.Value, 
                        changeLogEntry.ChangeDate.Value, changeLogEntry.GpsPosition, context));
                    return UploadResult.Build(AddChangeTypeContext(changeLogEntry.Change, results));
                case ChangeType.Submit:
                    results.AddRange(await SubmitWorkOrder(workOrder.ServerId.Value, 
                        changeLogEntry.ChangeDate.Value, changeLogEntry.GpsPosition, context));
                    return UploadResult.Build(AddChangeTypeContext(changeLogEntry.Change, results));

                // A new work order is created in stages: temporary documents are uploaded first
                // (when allowed), then the work order is inserted with references to them, then
                // server ids are copied back to child records and documents.
                case ChangeType.Create:
                {
                    List<WorkOrderDocument> workOrderDocuments = null;
                    // The null-conditional chain makes the feature check false when the app or its
                    // features are unavailable.
                    if (uploadDocuments && 
                        Mxp.App?.Features?.CanUploadServerTemporaryDocuments() == true)
                    {
                        workOrderDocuments = await UploadTemporaryDocuments(workOrder, results, context);
                    }

                    // If any temporary upload failed, the insert is not attempted and the errors
                    // are returned.
                    if (results.IsValid())
                    {
                        var workOrderCreateResult =
                            await _workOrderCreateSyncService.InsertWorkOrder(
                                workOrder,
                                workOrderDocuments,
                                context);

                        results.AddRange(workOrderCreateResult.Notification);
                        
                        if (results.IsValid())
                        {
                            // Having successfully created the work order on the server and now have server work order record ids,
                            // copy the server work order record ids into the corresponding child work order records.
                            syncPackage.FlowServerWorkOrderIdToDetails();
                            
                            // Documents uploaded as temporary ones are assumed to have received
                            // their ServerId during the insert; each one is saved back to the
                            // store.
                            if (workOrderDocuments != null)
                            {
                                foreach (var document in workOrderDocuments)
                                {
                                    results.AddRange(await _offlineStore.Documents
                                        .SetDocumentServerIdAsync(document.Id.Value, document.ServerId.Value));
                                }
                            }
                        }
                        
                        // The create messages, added above, are prefixed in place with the change context.
                        AddChangeTypeContext(changeLogEntry.Change, workOrderCreateResult.Notification);
                    }
                    
                    // Unlike the other cases, the result here is not passed through
                    // AddChangeTypeContext as a whole, so messages from the temporary upload and
                    // from storing server ids keep their original text.
                    return UploadResult.Build(results);
                }

                case ChangeType.Save:
                {
                    results.AddRange(await SaveWorkOrder(workOrder, context));
                    return UploadResult.Build(AddChangeTypeContext(changeLogEntry.Change, results));
                }
                
                case ChangeType.StartTask:
                {
                    results.AddRange(await StartWorkTask(workOrder.ServerId.Value, syncPackage, changeLogEntry, context));
                    return UploadResult.Build(AddChangeTypeContext(changeLogEntry.Change, results));
                }

                case ChangeType.SaveTask:
                    results.AddRange(await UploadWorkTaskToServer(syncPackage, changeLogEntry, context));
                    return UploadResult.Build(AddChangeTypeContext(changeLogEntry.Change, results));

                case ChangeType.SaveTaskLabour:
                    results.AddRange(await UploadWorkLabourToServer(syncPackage, changeLogEntry, context));
                    return UploadResult.Build(AddChangeTypeContext(changeLogEntry.Change, results));

                case ChangeType.SaveTaskSpare:
                    results.AddRange(await UploadSaveWorkTaskSpare(syncPackage, changeLogEntry, context));
                    return UploadResult.Build(AddChangeTypeContext(changeLogEntry.Change, results));
                    
                case ChangeType.DeleteTaskSpare:
                    results.AddRange(await UploadDeleteWorkTaskSpare(syncPackage, changeLogEntry, context));
                    return UploadResult.Build(AddChangeTypeContext(changeLogEntry.Change, results));
                
                case ChangeType.SignOff:
                {
                    // The sign-off document is uploaded before the sign-off itself. The sign-off
                    // call is skipped if fetching or uploading the document failed.
                    var document = await _offlineStore.Documents.FetchWorkOrderDocumentAsync(changeLogEntry.DocumentId.Value, results);
                    
                    // The local work order id is passed because UploadWorkOrderDocument re-reads
                    // the work order from the store to get its server id.
                    results.AddRange(await UploadWorkOrderDocument(workOrder.Id.Value, document, context));

                    if (results.IsValid())
                    {
                        results.AddRange(await SignOffWorkOrder(workOrder.ServerId.Value, 
                            changeLogEntry.ChangeDate.Value, changeLogEntry.GpsPosition, context));
                    }

                    return UploadResult.Build(AddChangeTypeContext(changeLogEntry.Change, results));
                }

                case ChangeType.RenameDocument:
                    results.AddRange(await SaveRenameDocumentToServer(workOrder.ServerId.Value, changeLogEntry.DocumentId.Value, context));
                    return UploadResult.Build(AddChangeTypeContext(changeLogEntry.Change, results));

                case ChangeType.SaveDocumentContent:
                    
                    // When documents are excluded from this sync, the entry is marked skipped
                    // rather than failed, so it is left for a later pass.
                    if (uploadDocuments)
                    {
                        var document = await _offlineStore.Documents.FetchWorkOrderDocumentAsync(changeLogEntry.DocumentId.Value, results);

                        // Sign-off documents are not uploaded by this case; the SignOff case
                        // uploads them before signing off.
                        if (document.Classification != DocumentClassification.Signoff)
                        {
                            results.AddRange(await UploadWorkOrderDocument(workOrder.Id.Value, document, context));    
                        }

                        return UploadResult.Build(AddChangeTypeContext(changeLogEntry.Change, results));
                    }

                    return UploadResult.BuildForSkipped(AddChangeTypeContext(changeLogEntry.Change, results));
                
                case ChangeType.DeleteDocument:
                    results.AddRange(
                        await UploadDeleteDocumentChange(workOrder.ServerId.Value, changeLogEntry.DocumentId.Value, context));
                    return UploadResult.Build(AddChangeTypeContext(changeLogEntry.Change, results));
                
                case ChangeType.SaveWorkOrderDowntime:
                    results.AddRange(await UploadWorkOrderDowntimeToServer(syncPackage, changeLogEntry, context));
                    return UploadResult.Build(AddChangeTypeContext(changeLogEntry.Change, results));
                    
                case ChangeType.DeleteWorkOrderDowntime:
                    results.AddRange(await UploadDeleteWorkOrderDowntime(syncPackage, changeLogEntry, context));
                    return UploadResult.Build(AddChangeTypeContext(changeLogEntry.Change, results));
                
            }

            // Reached only for change types without a case. Nothing was added to results, so the
            // entry is returned without any server call.
            return UploadResult.Build(results);
        }

        /// <summary>
        /// Deletes a document attachment on the server and appends a file-named message if that
        /// fails.
        /// </summary>
        private async Task<Notification> UploadDeleteDocumentChange(long workOrderId, int documentId, IOperationContext<WorkManagerContext> context)
        {
            Logger.Debug("Sync: Uploading Delete of document...");

            var results = new Notification();

            var document = await _offlineStore.Documents.FetchWorkOrderDocumentAsync(documentId, results);
            
            // DocumentLink documents are deleted by their standard record file id. All other
            // documents are deleted by their own server id.
            var serverId = document.Classification == DocumentClassification.DocumentLink
                ? document.StandardDocumentRecordFileId.Value
                : document.ServerId.Value;

            results.AddRange(await _feedbackService.DeleteWorkOrderAttachment(workOrderId, serverId, context));

            if (!results.IsValid())
            {
                results.Add(new NotificationItem($"{AppResources.MessageSyncUploadDocumentFailed} - {document.FileName}"));
            }

            return results;
        }

        /// <summary>
        /// Deletes a downtime record on the server. A record that never reached the server (no
        /// ServerId) needs no server call and returns an empty notification.
        /// </summary>
        private async Task<Notification> UploadDeleteWorkOrderDowntime(
            WorkOrderSyncPackage syncPackage, 
            WorkOrderChangeLogEntry changeLogEntry, 
            IOperationContext<WorkManagerContext> context)
        {
            // Both asserts throw ArgumentException when the entry does not point at a downtime
            // record inside the package.
            Check.Assert<ArgumentException>(changeLogEntry.WorkOrderDowntimeId.HasValue, 
                () => "If a change type is DeleteWorkOrderDowntime then the change log entry's WorkOrderDowntime Id must have a value");
            
            var workOrderDowntime = syncPackage.FindWorkOrderDowntimeRecord(changeLogEntry.WorkOrderDowntimeId.Value);
            
            Check.Assert<ArgumentException>(workOrderDowntime != null, 
                () => $"WorkOrderDowntime Id {changeLogEntry.WorkOrderDowntimeId} could not be found in the Sync Package's collection of WorkOrderDowntimes");

            var results = new Notification();

            if (workOrderDowntime.ServerId.HasValue)
            {
                results = await _feedbackService.DeleteWorkOrderDowntimeAsync(workOrderDowntime, context);
            }

            return results;
        }

        /// <summary>
        /// Deletes a task spare on the server. A spare without a ServerId existed only locally, so
        /// no call is made.
        /// </summary>
        private async Task<Notification> UploadDeleteWorkTaskSpare(
            WorkOrderSyncPackage syncPackage, 
            WorkOrderChangeLogEntry changeLogEntry, 
            IOperationContext<WorkManagerContext> context)
        {
            Check.Assert<ArgumentException>(changeLogEntry.TaskSpareId.HasValue, 
                () => "If a change type is DeleteTaskSpare then the change log entry's Task Spare Id must have a value");
            
            var spareRecord = syncPackage.FindSpareRecord(changeLogEntry.TaskSpareId.Value);
            
            Check.Assert<ArgumentException>(spareRecord != null, 
                () => $"Spare Id {changeLogEntry.TaskSpareId} could not be found in the Sync Package's collection of Work Task Spares");

            var results = new Notification();

            if (spareRecord.ServerId.HasValue)
            {
                results = await _feedbackService.DeleteWorkTaskSpareAsync(spareRecord, context);
            }

            return results;
        }

        /// <summary>
        /// Inserts the spare if it has no ServerId, otherwise updates it. After a successful insert
        /// the returned id is written onto the spare record found in the package.
        /// </summary>
        private async Task<Notification> UploadSaveWorkTaskSpare(
            WorkOrderSyncPackage syncPackage, 
            WorkOrderChangeLogEntry changeLogEntry, 
            IOperationContext<WorkManagerContext> context)
        {
            Check.Assert<ArgumentException>(changeLogEntry.TaskSpareId.HasValue, 
                () => "If a change type is 'SaveTaskSpare' then the change log entry's Task Spare Id must have a value");
            
            var spareRecord = syncPackage.FindSpareRecord(changeLogEntry.TaskSpareId.Value);
            
            Check.Assert<ArgumentException>(spareRecord != null, 
                () => $"Spare Id {changeLogEntry.TaskSpareId} could not be found in the Sync Package's collection of Work Task Spares");

            Notification results;

            if (spareRecord.ServerId.HasValue)
            {
                results = await _feedbackService.UpdateWorkTaskSpareAsync(spareRecord, context);
            }
            else
            {
                // The insert reports problems through the passed-in notification, so it is created
                // here before the call.
                results = new Notification();
                var serverId = await _feedbackService.InsertWorkTaskSpareAsync(spareRecord, results, context);
                if (results.IsValid())
                {
                    spareRecord.ServerId = serverId;
                }
            }

            return results;
        }

        /// <summary>
        /// Same insert-or-update pattern as the spare upload, applied to a task labour record.
        /// </summary>
        private async Task<Notification> UploadWorkLabourToServer(
            WorkOrderSyncPackage syncPackage, 
            WorkOrderChangeLogEntry changeLogEntry, 
            IOperationContext<WorkManagerContext> context)
        {
            Check.Assert<ArgumentException>(changeLogEntry.TaskLabourId.HasValue, 
                () => "If a change type is 'SaveLabour' then the change log entry's Task Labour Id must have a value");
            
            var labourRecord = syncPackage.FindLabourRecord(changeLogEntry.TaskLabourId.Value);
            
            Check.Assert<ArgumentException>(labourRecord != null, 
                () => $"Labour Id {changeLogEntry.TaskLabourId} could not be found in the Sync Package's collection of Work Labour");

            Notification results;

            if (labourRecord.ServerId.HasValue)
            {
                results = await _feedbackService.SaveWorkLabourItemAsync(labourRecord, context);
            }
            else
            {
                results = new Notification();
                var serverId = await _feedbackService.InsertWorkLabourItemAsync(labourRecord, results, context);
                if (results.IsValid())
                {
                    labourRecord.ServerId = serverId;
                }
            }

            return results;
        }

        /// <summary>
        /// Uploads one document's content as a work-order attachment. It inserts when the document
        /// has no ServerId and updates otherwise, and stores the new server id after an insert.
        /// Sign-off documents may first be re-rendered and saved locally before they are uploaded.
        /// </summary>
        private async Task<Notification> UploadWorkOrderDocument(
            int workOrderId, WorkOrderDocument document, IOperationContext<WorkManagerContext> context)
        {
            // The work order is re-read by local id so that its current ServerId is used,
            // including one set by an earlier Create in the same pass.
            var workOrder = await _offlineStore.WorkOrders.FetchWorkOrderFromBaseAsync(workOrderId);

            Check.Assert(workOrder.ServerId.HasValue, 
                () => "workOrder.ServerId must have a value when uploading a work order document.");

            Logger.Debug("Sync: Uploading document...");

            var results = new Notification();
            
            if (document.Classification == DocumentClassification.Signoff) 
            {
                var settings = await _offlineStore.Settings
                    .FetchSystemOptionsAsync(context.Data.UserProfileConnectionId, results);
                
                // With delayed sign-off, the stored PDF is rendered again with a template registry
                // that has no signature mappings, and its fields are flattened. The result
                // replaces the stored content before the upload below.
                if (settings?.DelayedSignOffAndPdfFilling == true)
                {
                    var templateMappings = new NoSignaturesTemplateRegistry(); 

                    IFile deferredSignoffFile;

                    using (var content = await _offlineStore.Documents.FetchWorkOrderDocumentContentAsync(
                        document.Id.Value, results))
                    {
                        deferredSignoffFile = await _workOrderRenderer.RenderAsync(
                            content, workOrder, templateMappings,
                            new PdfTemplateRenderOptions {FlattenFields = true},
                            results);
                    }

                    // The rendered file is written back only if fetching and rendering reported no
                    // errors.
                    if (results.IsValid())
                    {
                        using (var input = await deferredSignoffFile.OpenAsync(FileAccess.Read))
                        {
                            results.AddRange(await _offlineStore.Documents.SaveWorkOrderDocumentContentAsync(document, input, false, false));
                        }
                    }
                }
            }
            
            // Content is fetched again here, so a sign-off PDF that was just re-rendered is the
            // version that gets uploaded.
            using (var content = await _offlineStore.Documents.FetchWorkOrderDocumentContentAsync(document.Id.Value, results))
            {
                CrudAction crudAction = document.ServerId.HasValue ? CrudAction.Update : CrudAction.Insert;

                using (var input = await content.OpenAsync(FileAccess.Read))
                {
                    var serverId =
                        await _feedbackService.SaveWorkOrderAttachmentAsync(
                            workOrder.ServerId.Value,
                            input,
                            document.Name,
                            document.ServerId,
                            document.Version,
                            crudAction,
                            results,
                            context);

                    // Only an insert yields a new server id. It is set on the in-memory document
                    // and persisted in the store.
                    if (results.IsValid() && crudAction == CrudAction.Insert)
                    {
                        Check.Assert(serverId.HasValue,
                            () => "Server must return a server Id for work order attachment saved");
                        
                        document.ServerId = serverId;

                        results.AddRange(
                            await _offlineStore.Documents.SetDocumentServerIdAsync(document.Id.Value, serverId.Value));
                    }
                }
            }

            if (!results.IsValid())
            {
                results.Add(new NotificationItem($"{AppResources.MessageSyncUploadDocumentFailed} - {document.FileName}"));
            }

            return results;
        }
        
        /// <summary>
        /// Same insert-or-update pattern as the spare upload, applied to a work-order downtime
        /// record.
        /// </summary>
        private async Task<Notification> UploadWorkOrderDowntimeToServer(
            WorkOrderSyncPackage syncPackage, 
            WorkOrderChangeLogEntry changeLogEntry, 
            IOperationContext<WorkManagerContext> context)
        {
            Check.Assert<ArgumentException>(changeLogEntry.WorkOrderDowntimeId.HasValue,
                () => "If a change type is 'SaveWorkOrderDowntime' then the change log entry's WorkOrderDowntime Id must have a value");
            
            var workOrderDowntime = syncPackage.FindWorkOrderDowntimeRecord(changeLogEntry.WorkOrderDowntimeId.Value);
            
            Check.Assert<ArgumentException>(workOrderDowntime != null,
                () => $"WorkOrderDowntime Id {changeLogEntry.WorkOrderDowntimeId} could not be found in the Sync Package's collection of WorkOrderDowntimes");

            Notification results;

            if (workOrderDowntime.ServerId.HasValue)
            {
                results = await _feedbackService.UpdateWorkOrderDowntimeAsync(workOrderDowntime, context);
            }
            else
            {
                results = new Notification();
                var serverId = await _feedbackService.InsertWorkOrderDowntimeAsync(workOrderDowntime, results, context);
                if (results.IsValid())
                {
                    workOrderDowntime.ServerId = serverId;
                }
            }

            return results;
        }

        /// <summary>
        /// Tasks always go through SaveWorkTaskAsync; there is no separate insert branch as there
        /// is for spares, labour and downtime.
        /// </summary>
        private async Task<Notification> UploadWorkTaskToServer(
            WorkOrderSyncPackage syncPackage, 
            WorkOrderChangeLogEntry changeLogEntry, 
            IOperationContext<WorkManagerContext> context)
        {
            Check.Assert<ArgumentException>(changeLogEntry.TaskId.HasValue,
                () => "If a change type is 'SaveTask' then the change log entry's Task Id must have a value");
            
            var taskRecord = syncPackage.Tasks.FirstOrDefault(x => x.Id == changeLogEntry.TaskId);
            
            Check.Assert<ArgumentException>(taskRecord != null,
                () => $"Task Id {changeLogEntry.TaskId} could not be found in the Sync Package's collection of Work Tasks");

            return await _feedbackService.SaveWorkTaskAsync(taskRecord, context);
        }

        /// <summary>
        /// Uploads the work order's documents as server temporary documents ahead of the Create
        /// call. Documents that already hold a temporary id are skipped, so a repeated attempt does
        /// not upload them again. The full fetched list is returned, including skipped documents,
        /// and may be null.
        /// </summary>
        private async Task<List<WorkOrderDocument>> UploadTemporaryDocuments(
            WorkOrder workOrder, 
            Notification results, 
            IOperationContext<WorkManagerContext> context)
        {
            Check.ArgumentNotNull(workOrder?.Id, "WorkOrderId");
            Check.ArgumentNotNull(results, nameof(results));
            Check.ArgumentNotNull(context, nameof(context));

            var documents = await _offlineStore.Documents
                .FetchWorkOrderDocumentsAsync(workOrder.Id.Value, results, true);

            if (results.IsValid() && documents != null)
            {
                // A document with a non-null temporary id was uploaded on an earlier attempt and
                // is not sent again.
                var workOrderPersistentDocuments = 
                    documents.Where(o => o.ServerTemporaryDocumentId == null);

                foreach (var workOrderDocument in workOrderPersistentDocuments)
                {
                    using (var documentContent = await _offlineStore.Documents
                        .FetchWorkOrderDocumentContentAsync(workOrderDocument.Id.Value, results))
                    {
                        using (var stream = await documentContent.OpenAsync(FileAccess.Read))
                        {
                            var temporaryDocumentId = 
                                await _feedbackService.UploadTemporaryDocumentAsync(
                                    stream, 
                                    results,
                                    context);

                            // The temporary id is recorded on the document and saved offline
                            // straight away, so it survives even if the later insert fails.
                            workOrderDocument.ServerTemporaryDocumentId = temporaryDocumentId;
                            
                            results.AddRange(
                                await _offlineStore.Documents.SaveOfflineWorkOrderDocumentAsync(
                                    context.Data.UserProfileConnectionId, 
                                    workOrderDocument, 
                                    false));
                        }
                    }
                }
            }

            return documents;
        }
    }
}
