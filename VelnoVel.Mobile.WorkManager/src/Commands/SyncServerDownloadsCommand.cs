/*
 * Applies one downloaded sync batch to the device's offline store, category by category, and
 * reports how it went. ExecuteAsync runs eighteen private save steps in a fixed order. Each step
 * reads its own entity names out of context.SyncBatch, saves the inserts and updates, applies the
 * server deletes, tallies progress on context.SyncResult and stores any failure through
 * SaveDownloadErrorsIfAnyAsync. All steps merge into one Notification held by the returned
 * ApplicationCommandResult, and a step runs only while that notification is still valid. Most
 * categories go straight to repositories on _offlineStore. Work orders, labour and downtimes go
 * through injected save commands, and the mobile profile is fetched afresh from the express
 * feedback service.
 */
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Core.Net.Http;
using VelnoVel.Core.Net.Http.Formatting;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Services;
using VelnoVel.Mobile.WorkManager.Sync;
using VelnoVel.Mobile.WorkManager.Tasks;
using VelnoVel.Core.Logging;
using System.Collections.Generic;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Command for responsible for saving the downloaded server updates
    /// </summary>
    public class SyncServerDownloadsCommand : ISyncServerDownloadsCommand
    {
        /// <summary>
        /// The offline store.
        /// </summary>
        private readonly Repositories.IOfflineStore _offlineStore;
        /// <summary>
        /// The save work orders command.
        /// </summary>
        private readonly ISaveWorkOrderDownloadsCommand _saveWorkOrdersCommand;
        /// <summary>
        /// The save labour downloads command.
        /// </summary>
        private readonly ISaveLabourDownloadsCommand _saveLabourDownloadsCommand;
        /// <summary>
        /// The save work order downtimes downloads command.
        /// </summary>
        private readonly ISaveWorkOrderDowntimesDownloadsCommand _saveWorkOrderDowntimesDownloadsCommand;
        /// <summary>
        /// The express feedback service.
        /// </summary>
        private readonly IExpressFeedbackService _expressFeedbackService;

        /// <summary>
        /// Initializes a new instance of the <see cref="SyncServerDownloadsCommand"/> class.
        /// </summary>
        /// <param name="offlineManager">
        /// The offline manager.
        /// </param>
        /// <param name="saveWorkOrdersCommand">
        /// The save work orders command.
        /// </param>
        /// <param name="saveLabourCommand">
        /// The save labour command.
        /// </param>
        /// <param name="expressFeedbackService">
        /// The express feedback service.
        /// </param>
        /// <param name="saveWorkOrderDowntimesDownloadsCommand">
        /// The save work order downtimes downloads command.
        /// </param>
        public SyncServerDownloadsCommand(
            Repositories.IOfflineStore offlineManager,
            ISaveWorkOrderDownloadsCommand saveWorkOrdersCommand,
            ISaveLabourDownloadsCommand saveLabourCommand,
            IExpressFeedbackService expressFeedbackService,
            ISaveWorkOrderDowntimesDownloadsCommand saveWorkOrderDowntimesDownloadsCommand)
        {
            // Only the offline store is checked for null here. The four other dependencies are
            // kept exactly as passed in, and each of them is used by just one save step: work
            // orders, labour, mobile profile and downtimes.
            Check.ArgumentNotNull(offlineManager);
            this._offlineStore = offlineManager;
            this._saveWorkOrdersCommand = saveWorkOrdersCommand;
            this._saveLabourDownloadsCommand = saveLabourCommand;
            this._expressFeedbackService = expressFeedbackService;
            this._saveWorkOrderDowntimesDownloadsCommand = saveWorkOrderDowntimesDownloadsCommand;
        }

        /// <summary>
        /// Executes this command.
        /// </summary>
        /// <param name="context">
        /// The context content.
        /// </param>
        public async Task<ApplicationCommandResult> ExecuteAsync(SyncServerDownloadsContext context)
        {
            // A null context is rejected here, before any category is read from the batch or
            // written to the store.
            Check.ArgumentNotNull(context);
            
            // The command result owns the single Notification that every step's messages are
            // merged into. Returning result hands that accumulated notification back to the
            // caller.
            var result = new ApplicationCommandResult();
            var results = result.Notification;
            
            // Each line runs its step only while the merged notification is still valid. After the
            // first step that adds an invalid entry, every later step is skipped and an empty
            // Notification is added in its place. Example: if saving system options leaves an
            // error, the mobile profile through downtimes never run. The system options step
            // itself has still finished its deletes and stored its own error record before
            // returning.
            results.AddRange(results.IsValid() ? await SaveSystemOptionsAsync(context) : new VelnoVel.Core.Notification());
            results.AddRange(results.IsValid() ? await SaveMobileProfileAsync(context) : new VelnoVel.Core.Notification());
            // Staff members are saved right after the profile, ahead of the reference lists
            // (failure types, failures, repair types, root causes, types of work). A failure in
            // any of them therefore stops all work order data from being saved in this run.
            results.AddRange(results.IsValid() ? await SaveStaffMembersAsync(context) : new VelnoVel.Core.Notification());
            results.AddRange(results.IsValid() ? await SaveFailureTypesAsync(context) : new VelnoVel.Core.Notification());
            results.AddRange(results.IsValid() ? await SaveFailuresAsync(context) : new VelnoVel.Core.Notification());
            results.AddRange(results.IsValid() ? await SaveRepairTypesAsync(context) : new VelnoVel.Core.Notification());
            results.AddRange(results.IsValid() ? await SaveRootCausesAsync(context) : new VelnoVel.Core.Notification());
            results.AddRange(results.IsValid() ? await SaveTypesOfWorkAsync(context) : new VelnoVel.Core.Notification());
            // Work orders are saved before documents, tasks, labour and spares. The saves of those
            // later steps are handed work order or task server ids taken from the same batch.
            results.AddRange(results.IsValid() ? await SaveWorkOrdersAsync(context) : new VelnoVel.Core.Notification());
            results.AddRange(results.IsValid() ? await SaveWorkOrderDocumentsAsync(context) : new VelnoVel.Core.Notification());
            // Tasks run before labour and spares. Both of those carry a ParentTaskId, which their
            // assertions require to be present.
            results.AddRange(results.IsValid() ? await SaveWorkOrderTasksAsync(context) : new VelnoVel.Core.Notification());
            results.AddRange(results.IsValid() ? await SaveWorkTaskLabourAsync(context) : new VelnoVel.Core.Notification());
            results.AddRange(results.IsValid() ? await SaveWorkTaskSparesAsync(context) : new VelnoVel.Core.Notification());
            // Shared template documents come after all work order data. Their own file downloads
            // run inside that step, so a failed file download stops the remaining reference steps
            // below.
            results.AddRange(results.IsValid() ? await SaveSharedTemplateDocumentsAsync(context) : new VelnoVel.Core.Notification());
            results.AddRange(results.IsValid() ? await SaveWorkOrderPreconfiguredReasonsAsync(context) : new VelnoVel.Core.Notification());
            results.AddRange(results.IsValid() ? await SaveSystemOptionsApplicableWorkOrderStatusesAsync(context) : new VelnoVel.Core.Notification());
            results.AddRange(results.IsValid() ? await SaveTimeLossReasonsAsync(context) : new VelnoVel.Core.Notification());
            // Downtimes are the last step. A failure here still shows in the returned
            // notification, but there is no later step for it to skip.
            results.AddRange(results.IsValid() ? await SaveWorkOrderDowntimesAsync(context) : new VelnoVel.Core.Notification());
            
            // The caller gets the merged messages of every step that ran. Each step has already
            // logged and stored its own errors, so this result is only needed to decide what
            // happens after the sync.
            return result;
        }

        /// <summary>
        /// Downloads a shared Template document content.
        /// </summary>
        /// <param name="document">
        /// The document being downloaded.
        /// </param>
        /// <param name="context">
        /// The context.
        /// </param>
        /// <returns>
        /// The results <see cref="VelnoVel.Core.Notification"/>.
        /// </returns>
        private async Task<VelnoVel.Core.Notification> DownloadSharedTemplateDocumentContent(
            Models.SharedDocument document,
            IOperationContext<WorkManagerContext> context)
        {
            // The empty notification is returned unchanged when the document has no FileId. A
            // shared document that has only metadata therefore never starts a download.
            var results = new VelnoVel.Core.Notification();
            if (document.FileId.HasValue)
            {
                Mxp.Logger.Debug("Sync: Downloading Shared Document {0}", document.Name);

                var fileRequest = document.AsDownloadDocument();
                // The save handler is looked up by the registration name
                // SharedDocumentContentSave. The download task is resolved with the request
                // supplied under the argument name downloadDocumentRequest. Both strings must
                // match how the container registers these types.
                var saveServerDocumentHandler = Mxp.IoC.ResolveByName<ISaveServerDocumentContentHandler>("SharedDocumentContentSave");
                var task = Mxp.IoC.Resolve<IDocumentDownloadTask>(
                    new Dictionary<string, object>()
                    {
                        { "downloadDocumentRequest", fileRequest },
                    });
                // Whatever the task reports is merged in, so the caller sees a failed file
                // download as a failed save for that document.
                results.AddRange(await task.StartAsync(saveServerDocumentHandler, context));
            }

            return results;
        }

        /// <summary>
        /// Log Delete progress
        /// </summary>
        /// <param name="recordType">
        /// Type of Sync Progress Record
        /// </param>
        /// <param name="result">
        /// Delete result
        /// </param>
        /// <param name="syncResult">
        /// Sync result
        /// </param>
        private void LogDeleteProgress(SyncProgressRecordType recordType, VelnoVel.Core.Notification result, ISyncResult syncResult)
        {
            // Each call counts exactly one record: a removal on success, or an issue on failure.
            // The per-record delete loops call this once for every server id.
            if (result.IsValid())
            {
                syncResult.IncrementRemoved(recordType);
            }
            else
            {
                syncResult.IncrementIssues(recordType);
            }
        }

        /// <summary>
        /// Log Delete progress
        /// </summary>
        /// <param name="recordType">
        /// Type of Sync Progress Record
        /// </param>
        /// <param name="result">
        /// Delete result
        /// </param>
        /// <param name="syncResult">
        /// Sync result
        /// </param>
        /// <param name="recordCount">
        /// Number of records to delete
        /// </param>
        private void LogDeleteProgress(SyncProgressRecordType recordType, VelnoVel.Core.Notification result, ISyncResult syncResult, int recordCount)
        {
            // Batch deletes report here with the number of ids sent. Example: with recordCount 4,
            // a valid result adds four removals. An invalid result adds a single issue, not four,
            // because the batch is judged as a whole. A recordCount of zero adds nothing on
            // success.
            if (result.IsValid())
            {
                for (var counter = 0; counter < recordCount; counter++)
                {
                    syncResult.IncrementRemoved(recordType);
                }
            }
            else
            {
                syncResult.IncrementIssues(recordType);
            }
        }

        /// <summary>
        /// Log download progress
        /// </summary>
        /// <param name="recordType">
        /// Type of Sync Progress Record
        /// </param>
        /// <param name="result">
        /// Save / download result
        /// </param>
        /// <param name="syncResult">
        /// Sync result
        /// </param>
        private void LogDownloadProgress(SyncProgressRecordType recordType, VelnoVel.Core.Notification result, ISyncResult syncResult)
        {
            // Counts one downloaded record or one issue. It is used where each item is judged on
            // its own (shared documents, each system options item) and for the single mobile
            // profile.
            if (result.IsValid())
            {
                syncResult.IncrementDownload(recordType);
            }
            else
            {
                syncResult.IncrementIssues(recordType);
            }
        }

        /// <summary>
        /// Log download progress
        /// </summary>
        /// <param name="recordType">
        /// Type of Sync Progress Record
        /// </param>
        /// <param name="result">
        /// Save / download result
        /// </param>
        /// <param name="syncResult">
        /// Sync result
        /// </param>
        /// <param name="recordCount">
        /// Number of records downloaded
        /// </param>
        /// <param name="updatedWorkOrderServerIds">
        /// The updated work order ServerIds which appear in the downloaded list (optional)
        /// </param>
        /// <param name="insertedWorkOrderServerIds">
        /// The inserted work order ServerIds which appear in the downloaded list (optional)
        /// </param>
        private void LogDownloadProgress(SyncProgressRecordType recordType, VelnoVel.Core.Notification result, ISyncResult syncResult, int recordCount, HashSet<long> updatedWorkOrderServerIds = null, HashSet<long> insertedWorkOrderServerIds = null)
        {
            // Only a valid result passes the count and the optional work order id sets to
            // UpdateDownload. When the save fails, the record count and both sets are dropped and
            // a single issue is recorded for the whole batch. Callers that pass no sets hand null
            // through to UpdateDownload.
            if (result.IsValid())
            {
                syncResult.UpdateDownload(recordType, recordCount, updatedWorkOrderServerIds, insertedWorkOrderServerIds);
            }
            else
            {
                syncResult.IncrementIssues(recordType);
            }
        }

        /// <summary>
		/// Saves the download errors if any async.
		/// </summary>
		/// <returns>The save download errors if any async.</returns>
		/// <param name="errorPath">Error path.</param>
		/// <param name="prefixMessage">Prefix message.</param>
		/// <param name="results">Results.</param>
		private async Task SaveDownloadErrorsIfAnyAsync(IErrorPath errorPath, string prefixMessage, VelnoVel.Core.Notification results)
        {
            // Nothing is written while the results are valid. Every step passes its own
            // accumulated results, so one stored error covers all failed saves and deletes of that
            // category together.
            if (!results.IsValid())
            {
                // The stored text is the category prefix, then a CRLF, then the notification's
                // messages one per line. For example, "Download Failures:" is followed by each
                // failure and delete message.
                var error = prefixMessage + "\r\n" + results.ToStringWithLineFeeds();
                await this._offlineStore.Errors.SaveErrorAsync(errorPath, ErrorType.DownloadSave, error);
            }
        }

        /// <summary>
        /// The save failures.
        /// </summary>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        private async Task<VelnoVel.Core.Notification> SaveFailuresAsync(SyncServerDownloadsContext context)
        {
            // The Measure scope spans the whole step, including the final error save, and is
            // disposed when the method returns. Most steps here share this shape: one batch save
            // of inserts and updates, then deletes, then one error record.
            using (new Measure("Saving Failures from server", LogLevel.Debug))
            {
                var results = new VelnoVel.Core.Notification();

                // ExtractUpdates pulls the batch's Failure entries as ServerFailure objects. When
                // there are none, the save is skipped entirely and no progress is logged for
                // updates.
                var insertOrUpdateFailures = context.SyncBatch.ExtractUpdates<ServerFailure>("Failure");
                if (insertOrUpdateFailures.Count > 0)
                {
                    Mxp.Logger.Debug("Sync: Found {0} failure updates from sync service", insertOrUpdateFailures.Count);
                    var mappedFailures = insertOrUpdateFailures.Select(x => x.AsFailure()).ToList();
                    // All mapped failures go to the store in a single call. One bad record can
                    // therefore make the whole batch report invalid, because the result is judged
                    // once and not per record.
                    var saveResult = await this._offlineStore.SyncFailureDownloads.SaveDownloadedFailuresAsync(context.OperationContext.Data.UserProfileConnectionId, mappedFailures);
                    // The save result is merged before it is checked. A failure here both makes
                    // this step invalid for ExecuteAsync and appears in the stored error text.
                    results.AddRange(saveResult);
                    if (!saveResult.IsValid())
                    {
                        Mxp.Logger.Error("Failures could not be saved from server: " + saveResult.ToString(","));
                    }

                    // Reports the whole batch. On success UpdateDownload receives the mapped
                    // count, for example 12 failures downloaded. On failure a single issue is
                    // counted.
                    this.LogDownloadProgress(SyncProgressRecordType.Failures, saveResult, context.SyncResult, mappedFailures.Count);
                }

                // Deletes are still applied when the update save failed, so the server's removals
                // reach the store before the step returns.
                var deletedItemServerIds = context.SyncBatch.ExtractDeletes("Failure");
                if (deletedItemServerIds.Count > 0)
                {
                    Mxp.Logger.Debug("Sync: Found {0} failure deletes from sync service", deletedItemServerIds.Count);

                    // For each item, do a delete one at a time rather than passing the entire set in, in case an error occurs on 1 record we can keep going
                    foreach (var deleteItemId in deletedItemServerIds)
                    {
                        // Each delete is judged on its own. Example: five ids with the third
                        // failing give four removals and one issue, and that id is named in the
                        // error log line.
                        var deleteResult = await this._offlineStore.SyncFailureDownloads.DeleteFailureByServerIdAsync(context.OperationContext.Data.UserProfileConnectionId, deleteItemId);
                        results.AddRange(deleteResult);
                        if (!deleteResult.IsValid())
                        {
                            Mxp.Logger.Error(string.Format("Failure with Id {0} could not be deleted: {1}", deleteItemId, deleteResult.ToString(",")));
                        }
                        this.LogDeleteProgress(SyncProgressRecordType.Failures, deleteResult, context.SyncResult);
                    }
                }

                // Errors are written under the general error path of the current user profile
                // connection. They hold the merged results of the save and of every delete.
                await this.SaveDownloadErrorsIfAnyAsync(ErrorPathBuilder.ForGeneral(context.OperationContext.Data.UserProfileConnectionId), "Download Failures:", results);
                return results;
            }
        }

        /// <summary>
        /// The save failure types.
        /// </summary>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        private async Task<VelnoVel.Core.Notification> SaveFailureTypesAsync(SyncServerDownloadsContext context)
        {
            using (new Measure("Saving FailureTypes from server", LogLevel.Debug))
            {
                var results = new VelnoVel.Core.Notification();

                // Same flow as failures: FailureType entries are mapped by AsFailureType, saved as
                // one batch and counted under FailureTypes.
                var insertOrUpdateFailureTypes = context.SyncBatch.ExtractUpdates<ServerFailureType>("FailureType");
                if (insertOrUpdateFailureTypes.Count > 0)
                {
                    Mxp.Logger.Debug("Sync: Found {0} failure type updates from sync service", insertOrUpdateFailureTypes.Count);
                    var mappedFailureTypes = insertOrUpdateFailureTypes.Select(x => x.AsFailureType()).ToList();
                    var saveResult = await this._offlineStore.SyncFailureTypeDownloads.SaveDownloadedFailureTypesAsync(context.OperationContext.Data.UserProfileConnectionId, mappedFailureTypes);
                    results.AddRange(saveResult);
                    if (!saveResult.IsValid())
                    {
                        Mxp.Logger.Error("Failure Types could not be saved from server: " + saveResult.ToString(","));
                    }

                    // The whole failure type batch counts as downloaded or as a single issue. No
                    // per-record result is available at this level.
                    this.LogDownloadProgress(SyncProgressRecordType.FailureTypes, saveResult, context.SyncResult, mappedFailureTypes.Count);
                }

                var deletedItemServerIds = context.SyncBatch.ExtractDeletes("FailureType");
                if (deletedItemServerIds.Count > 0)
                {
                    Mxp.Logger.Debug("Sync: Found {0} failure type deletes from sync service", deletedItemServerIds.Count);

                    // For each item, do a delete one at a time rather than passing the entire set in, in case an error occurs on 1 record we can keep going
                    foreach (var deleteItemId in deletedItemServerIds)
                    {
                        // A failed delete of one failure type does not stop the others. Each id
                        // reaches the store and is counted separately, as a removal or an issue.
                        var deleteResult = await this._offlineStore.SyncFailureTypeDownloads.DeleteFailureTypeByServerIdAsync(context.OperationContext.Data.UserProfileConnectionId, deleteItemId);
                        results.AddRange(deleteResult);
                        if (!deleteResult.IsValid())
                        {
                            Mxp.Logger.Error(string.Format("Failure Type with Id {0} could not be deleted: {1}", deleteItemId, deleteResult.ToString(",")));
                        }
                        this.LogDeleteProgress(SyncProgressRecordType.FailureTypes, deleteResult, context.SyncResult);
                    }
                }

                // One stored error per step collects the batch save messages and every failed
                // delete message under the FailureTypes prefix.
                await this.SaveDownloadErrorsIfAnyAsync(ErrorPathBuilder.ForGeneral(context.OperationContext.Data.UserProfileConnectionId), "Download FailureTypes:", results);
                return results;
            }
        }

        /// <summary>
        /// The save repair types.
        /// </summary>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        private async Task<VelnoVel.Core.Notification> SaveRepairTypesAsync(SyncServerDownloadsContext context)
        {
            using (new Measure("Saving RepairTypes from server", LogLevel.Debug))
            {
                var results = new VelnoVel.Core.Notification();

                // Repair types follow the same batch-save and per-id-delete flow, with no
                // connection id passed to the AsRepairType mapping.
                var insertOrUpdateRepairTypes = context.SyncBatch.ExtractUpdates<ServerRepairType>("RepairType");
                if (insertOrUpdateRepairTypes.Count > 0)
                {
                    Mxp.Logger.Debug("Sync: Found {0} repair type updates from sync service", insertOrUpdateRepairTypes.Count);
                    var mappedRepairTypes = insertOrUpdateRepairTypes.Select(x => x.AsRepairType()).ToList();
                    var saveResult = await this._offlineStore.SyncRepairTypeDownloads.SaveDownloadedRepairTypesAsync(context.OperationContext.Data.UserProfileConnectionId, mappedRepairTypes);
                    results.AddRange(saveResult);
                    if (!saveResult.IsValid())
                    {
                        Mxp.Logger.Error("Repair Types could not be saved from server: " + saveResult.ToString(","));
                    }

                    // On success, UpdateDownload is given the number of mapped repair types rather
                    // than the number the store reports back.
                    this.LogDownloadProgress(SyncProgressRecordType.RepairTypes, saveResult, context.SyncResult, mappedRepairTypes.Count);
                }

                var deletedItemServerIds = context.SyncBatch.ExtractDeletes("RepairType");
                if (deletedItemServerIds.Count > 0)
                {
                    Mxp.Logger.Debug("Sync: Found {0} repair type deletes from sync service", deletedItemServerIds.Count);

                    // For each item, do a delete one at a time rather than passing the entire set in, in case an error occurs on 1 record we can keep going
                    foreach (var deleteItemId in deletedItemServerIds)
                    {
                        // Each repair type delete is awaited before the next starts, so deletes
                        // reach the store in the order the batch lists them.
                        var deleteResult = await this._offlineStore.SyncRepairTypeDownloads.DeleteRepairTypeByServerIdAsync(context.OperationContext.Data.UserProfileConnectionId, deleteItemId);
                        results.AddRange(deleteResult);
                        if (!deleteResult.IsValid())
                        {
                            Mxp.Logger.Error(string.Format("Repair Type with Id {0} could not be deleted: {1}", deleteItemId, deleteResult.ToString(",")));
                        }
                        this.LogDeleteProgress(SyncProgressRecordType.RepairTypes, deleteResult, context.SyncResult);
                    }
                }

                await this.SaveDownloadErrorsIfAnyAsync(ErrorPathBuilder.ForGeneral(context.OperationContext.Data.UserProfileConnectionId), "Download RepairTypes:", results);
                return results;
            }
        }

        /// <summary>
        /// The save root causes.
        /// </summary>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        private async Task<VelnoVel.Core.Notification> SaveRootCausesAsync(SyncServerDownloadsContext context)
        {
            using (new Measure("Saving RootCauses from server", LogLevel.Debug))
            {
                var results = new VelnoVel.Core.Notification();

                // Root causes use the RootCause entity name for both updates and deletes, and they
                // are mapped without the connection id.
                var insertOrUpdateRootCauses = context.SyncBatch.ExtractUpdates<ServerRootCause>("RootCause");
                if (insertOrUpdateRootCauses.Count > 0)
                {
                    Mxp.Logger.Debug("Sync: Found {0} root cause updates from sync service", insertOrUpdateRootCauses.Count);
                    var mappedRootCauses = insertOrUpdateRootCauses.Select(x => x.AsRootCause()).ToList();
                    var saveResult = await this._offlineStore.SyncRootCauseDownloads.SaveDownloadedRootCausesAsync(context.OperationContext.Data.UserProfileConnectionId, mappedRootCauses);
                    results.AddRange(saveResult);
                    if (!saveResult.IsValid())
                    {
                        Mxp.Logger.Error("Root Causes could not be saved from server: " + saveResult.ToString(","));
                    }

                    this.LogDownloadProgress(SyncProgressRecordType.RootCauses, saveResult, context.SyncResult, mappedRootCauses.Count);
                }

                var deletedItemServerIds = context.SyncBatch.ExtractDeletes("RootCause");
                if (deletedItemServerIds.Count > 0)
                {
                    Mxp.Logger.Debug("Sync: Found {0} root cause deletes from sync service", deletedItemServerIds.Count);

                    // For each item, do a delete one at a time rather than passing the entire set in, in case an error occurs on 1 record we can keep going
                    foreach (var deleteItemId in deletedItemServerIds)
                    {
                        // A single failed root cause delete is logged with its id and counted as
                        // one issue, while the remaining ids are still deleted.
                        var deleteResult = await this._offlineStore.SyncRootCauseDownloads.DeleteRootCauseByServerIdAsync(context.OperationContext.Data.UserProfileConnectionId, deleteItemId);
                        results.AddRange(deleteResult);
                        if (!deleteResult.IsValid())
                        {
                            Mxp.Logger.Error(string.Format("Root Cause with Id {0} could not be deleted: {1}", deleteItemId, deleteResult.ToString(",")));
                        }
                        this.LogDeleteProgress(SyncProgressRecordType.RootCauses, deleteResult, context.SyncResult);
                    }
                }

                await this.SaveDownloadErrorsIfAnyAsync(ErrorPathBuilder.ForGeneral(context.OperationContext.Data.UserProfileConnectionId), "Download RootCauses:", results);
                return results;
            }
        }

        /// <summary>
        /// The save shared document links.
        /// </summary>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        private async Task<VelnoVel.Core.Notification> SaveSharedTemplateDocumentsAsync(SyncServerDownloadsContext context)
        {
            // This step has no Measure scope. Errors from the version lookup, each save, each file
            // download and each delete all land in this one notification.
            var results = new VelnoVel.Core.Notification();

            // Shared template documents arrive as WorkManagerDocument entries, which use the same
            // ServerWorkOrderStandardDocument type as work order document links. AsSharedDocument
            // stamps each one with the user profile connection id.
            var insertOrUpdateDocuments = context.SyncBatch.ExtractUpdates<ServerWorkOrderStandardDocument>("WorkManagerDocument");
            if (insertOrUpdateDocuments.Count > 0)
            {
                var mappedSharedDocuments = insertOrUpdateDocuments.Select(x => x.AsSharedDocument(context.OperationContext.Data.UserProfileConnectionId)).ToList();
                Mxp.Logger.Debug("Sync: Found {0} shared document updates from sync service", mappedSharedDocuments.Count);
                

                // figure out if we should redownload the actual file, based on the server id and version provided
                // this helps avoid downloading the entire set each time we sync on large files
                var alreadySyncedDownloadedDocuments = this._offlineStore.Documents.FetchDocumentVersionsForServerIds(
                    context.OperationContext.Data.UserProfileConnectionId,
                    mappedSharedDocuments.Select(x => x.ServerId.Value).ToList(),
                    results);

                // The stored versions are fetched in one synchronous call before this loop, for
                // all incoming server ids at once, and ServerId.Value throws if a mapped document
                // has none. Lookup problems are added to results, but the loop still runs.
                foreach (var downloadedSharedDocument in mappedSharedDocuments)
                {
                    // FirstOrDefault yields the type's default when no stored row matches that
                    // server id. The content is then downloaded unless the incoming version equals
                    // that default. Example: stored version 3 with incoming 3 skips the file,
                    // while incoming 4 fetches it again.
                    var latestVersion =
                        alreadySyncedDownloadedDocuments
                            .Where(x => x.DocumentServerId == downloadedSharedDocument.ServerId.Value)
                            .Select(x => x.Version)
                            .FirstOrDefault();
                    var mustDownloadSharedDocumentContent = latestVersion != downloadedSharedDocument.Version;

                    // Each document gets its own notification, so its record save and its file
                    // download are judged and counted together, apart from the other documents.
                    var saveResults = new VelnoVel.Core.Notification();
                    saveResults.AddRange(
                        await
                        this._offlineStore.Documents.SaveSharedDocumentAsync(
                            context.OperationContext.Data.UserProfileConnectionId, downloadedSharedDocument));

                    // Save succeded and must pull a new copy => trigger the file sync
                    if (saveResults.IsValid() && mustDownloadSharedDocumentContent)
                    {
                        // The file is fetched only after its record has saved. If the save failed,
                        // no download is attempted and the document counts as one issue.
                        saveResults.AddRange(
                            await this.DownloadSharedTemplateDocumentContent(
                                downloadedSharedDocument, 
                                context.OperationContext));
                    }

                    // Documents are counted one at a time under Templates. A batch of six
                    // documents where one download fails gives five downloads and one issue.
                    this.LogDownloadProgress(SyncProgressRecordType.Templates, saveResults, context.SyncResult);
                    results.AddRange(saveResults);
                }
            }

            // Shared document deletes go one id at a time. Unlike the other per-item loops, they
            // write no error log line, so failures only reach progress and the stored error.
            var deletedItemServerIds = context.SyncBatch.ExtractDeletes("WorkManagerDocument");
            if (deletedItemServerIds.Count > 0)
            {
                Mxp.Logger.Debug("Sync: Found {0} shared document deletes from sync service", deletedItemServerIds.Count);

                // For each item, do a delete one at a time rather than passing the entire set in, in case an error occurs on 1 record we can keep going
                foreach (var deleteItemId in deletedItemServerIds)
                {
                    var deleteResults = new VelnoVel.Core.Notification();
                    deleteResults.AddRange(await this._offlineStore.Documents.DeleteSharedDocumentByServerIdAsync(context.OperationContext.Data.UserProfileConnectionId, deleteItemId));
                    // Each delete is logged for progress before it is merged, but that order does
                    // not change the final results, because each delete has its own notification.
                    this.LogDeleteProgress(SyncProgressRecordType.Templates, deleteResults, context.SyncResult);
                    results.AddRange(deleteResults);
                }
            }

            // The stored error for this step may include version lookup messages even when every
            // save and download succeeded.
            await
                this.SaveDownloadErrorsIfAnyAsync(
                    ErrorPathBuilder.ForGeneral(context.OperationContext.Data.UserProfileConnectionId),
                    "Download Shared Documents:",
                    results);

            return results;
        }

        /// <summary>
        /// The save staff members.
        /// </summary>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        private async Task<VelnoVel.Core.Notification> SaveStaffMembersAsync(SyncServerDownloadsContext context)
        {
            using (new Measure("Saving StaffMembers from server", LogLevel.Debug))
            {
                var results = new VelnoVel.Core.Notification();

                // Staff members are mapped with the user profile connection id, unlike the
                // reference lists around them.
                var insertOrUpdateStaffMembers = context.SyncBatch.ExtractUpdates<ServerStaffMember>("StaffMember");
                if (insertOrUpdateStaffMembers.Count > 0)
                {
                    Mxp.Logger.Debug("Sync: Found {0} staff member updates from sync service", insertOrUpdateStaffMembers.Count);
                    var mappedStaffMembers = insertOrUpdateStaffMembers.Select(x => x.AsStaffMember(context.OperationContext.Data.UserProfileConnectionId)).ToList();
                    var saveResult = await this._offlineStore.SyncStaffMemberDownloads.SaveDownloadedStaffMembersAsync(context.OperationContext.Data.UserProfileConnectionId, mappedStaffMembers);
                    results.AddRange(saveResult);
                    if (!saveResult.IsValid())
                    {
                        Mxp.Logger.Error("Staff Members could not be saved from server: " + saveResult.ToString(","));
                    }

                    // The staff member batch is reported once with its mapped count and no work
                    // order sets.
                    this.LogDownloadProgress(SyncProgressRecordType.StaffMembers, saveResult, context.SyncResult, mappedStaffMembers.Count);
                }

                var deletedItemServerIds = context.SyncBatch.ExtractDeletes("StaffMember");
                if (deletedItemServerIds.Count > 0)
                {
                    Mxp.Logger.Debug("Sync: Found {0} staff member deletes from sync service", deletedItemServerIds.Count);

                    // For each item, do a delete one at a time rather than passing the entire set in, in case an error occurs on 1 record we can keep going
                    foreach (var deleteItemId in deletedItemServerIds)
                    {
                        // Staff deletes run one id at a time, so a staff member that fails to
                        // delete is logged with its id while the others are removed.
                        var deleteResult = await this._offlineStore.SyncStaffMemberDownloads.DeleteStaffMemberByServerIdAsync(context.OperationContext.Data.UserProfileConnectionId, deleteItemId);
                        results.AddRange(deleteResult);
                        if (!deleteResult.IsValid())
                        {
                            Mxp.Logger.Error(string.Format("Staff Member with Id {0} could not be deleted: {1}", deleteItemId, deleteResult.ToString(",")));
                        }
                        this.LogDeleteProgress(SyncProgressRecordType.StaffMembers, deleteResult, context.SyncResult);
                    }
                }

                await this.SaveDownloadErrorsIfAnyAsync(ErrorPathBuilder.ForGeneral(context.OperationContext.Data.UserProfileConnectionId), "Download StaffMembers:", results);
                return results;
            }
        }

        /// <summary>
        /// The save system options.
        /// </summary>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        private async Task<VelnoVel.Core.Notification> SaveSystemOptionsAsync(SyncServerDownloadsContext context)
        {
            using (new Measure("Saving System Options from server", LogLevel.Debug))
            {
                var results = new VelnoVel.Core.Notification();

                // The list is materialised so the assertion and the loop see the same items. The
                // SignOffOption assertion runs before the count check. It is met trivially for an
                // empty batch, and one null or empty value in any item fails it before anything is
                // saved.
                var insertOrUpdateSystemOptions = context.SyncBatch.ExtractUpdates<ServerSystemOptions>("SystemOption").ToList();
                Check.Assert(insertOrUpdateSystemOptions.All(x => !string.IsNullOrEmpty(x.SignOffOption)), () => "SignOffOption downloaded from server must have a value.");
                if (insertOrUpdateSystemOptions.Count > 0)
                {
                    Mxp.Logger.Debug("Sync: Found {0} system option updates from sync service", insertOrUpdateSystemOptions.Count);
                    // Items are applied one after another. Each pass fetches the stored options
                    // fresh, applies the downloaded values over them and saves. With two items,
                    // the second is layered on top of what the first saved.
                    foreach (var downloadedItem in insertOrUpdateSystemOptions)
                    {
                        // Fetch problems are written straight into results, not into the save
                        // result, so they also affect how this item's progress is judged.
                        var systemOptions = await this._offlineStore.Settings.FetchSystemOptionsAsync(
                            context.OperationContext.Data.UserProfileConnectionId,
                            results);
                        systemOptions.Apply(downloadedItem);
                        var saveResult = await this._offlineStore.Settings.SaveSystemOptionsAsync(context.OperationContext.Data.UserProfileConnectionId, systemOptions);
                        results.AddRange(saveResult);
                        // Progress for each item is judged on the accumulated results, which
                        // include the fetch and every earlier item. Once anything in this step has
                        // failed, each remaining item counts as an issue.
                        this.LogDownloadProgress(SyncProgressRecordType.SystemOptions, results, context.SyncResult);
                    }
                }

                var deletedItemServerIds = context.SyncBatch.ExtractDeletes("SystemOption");
                if (deletedItemServerIds.Count > 0)
                {
                    Mxp.Logger.Debug("Sync: Found {0} system option deletes from sync service", deletedItemServerIds.Count);
                    // The delete takes no id. However many ids arrive, one DeleteSystemOptionAsync
                    // call is made, and it is counted once as a removal or an issue.
                    var deleteResult = await this._offlineStore.Settings.DeleteSystemOptionAsync(context.OperationContext.Data.UserProfileConnectionId);
                    results.AddRange(deleteResult);
                    this.LogDeleteProgress(SyncProgressRecordType.SystemOptions, deleteResult, context.SyncResult);
                }

                // The stored error for system options covers every fetch, save and the delete
                // together.
                await this.SaveDownloadErrorsIfAnyAsync(ErrorPathBuilder.ForGeneral(context.OperationContext.Data.UserProfileConnectionId), "Download SystemOptions:", results);
                return results;
            }
        }

        /// <summary>
        /// The save work order documents.
        /// </summary>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        private async Task<VelnoVel.Core.Notification> SaveWorkOrderDocumentsAsync(SyncServerDownloadsContext context)
        {
            using (new Measure("Saving Work Order Documents from server", LogLevel.Debug))
            {
                var results = new VelnoVel.Core.Notification();

                // Attachments (WorkOrderFile) and links (WorkOrderDocument) are gathered together
                // so they can be saved in one call.
                var insertOrUpdateWorkOrderDocumentAttachments = context.SyncBatch.ExtractUpdates<ServerWorkOrderFileAttachment>("WorkOrderFile");
                var insertOrUpdateWorkOrderDocuments = context.SyncBatch.ExtractUpdates<ServerWorkOrderStandardDocument>("WorkOrderDocument");

                // Both counts are logged even when they are zero, because there is no early exit
                // before the combined save check.
                Mxp.Logger.Debug("Sync: Found {0} work order document attachment updates from sync service", insertOrUpdateWorkOrderDocumentAttachments.Count);
                Mxp.Logger.Debug("Sync: Found {0} work order document link updates from sync service", insertOrUpdateWorkOrderDocuments.Count);

                // Maps each server document id to its RecordId, and the save receives this map
                // alongside the documents. ToDictionary throws if the same Id appears twice across
                // both lists, which ends the step before any save.
                var serverIdToWorkOrderId =
                    insertOrUpdateWorkOrderDocumentAttachments.Select(x => new { Key = x.Id, Value = x.RecordId })
                        .Concat(insertOrUpdateWorkOrderDocuments.Select(x => new { Key = x.Id, Value = x.RecordId }))
                        .ToDictionary(x => x.Key, x => x.Value);

                // Attachments come first and links are appended after them in one list. Both
                // mappings take the user profile connection id.
                var workOrderDocs = insertOrUpdateWorkOrderDocumentAttachments
                    .Select(x => x.AsWorkOrderDocument(context.OperationContext.Data.UserProfileConnectionId)).ToList();

                workOrderDocs.AddRange(insertOrUpdateWorkOrderDocuments
                    .Select(x => x.AsWorkOrderDocument(context.OperationContext.Data.UserProfileConnectionId)));

                // Save the combined set all at the same time.
                if (workOrderDocs.Any())
                {
                    // One combined save gives one progress entry. Two attachments and three links
                    // are counted as five documents on success, or as one issue on failure.
                    var saveResult = await this._offlineStore.SyncDocumentDownloads.SaveDownloadedDocumentsAsync(context.OperationContext.Data.UserProfileConnectionId, workOrderDocs, serverIdToWorkOrderId);
                    results.AddRange(saveResult);
                    this.LogDownloadProgress(SyncProgressRecordType.Documents, saveResult, context.SyncResult, workOrderDocs.Count);
                }

                // The cast requires ExtractDeletes to return a List<long>; otherwise an
                // InvalidCastException ends the step. The document link deletes are then appended
                // to that same list.
                var workOrderDocumentDeleteIds = (List<long>)context.SyncBatch.ExtractDeletes("WorkOrderFile");
                workOrderDocumentDeleteIds.AddRange(context.SyncBatch.ExtractDeletes("WorkOrderDocument"));

                if (workOrderDocumentDeleteIds.Count > 0)
                {
                    Mxp.Logger.Debug("Sync: Found {0} work order document deletes from sync service", workOrderDocumentDeleteIds.Count);
                    // All document deletes go to the store in one call and are counted with the
                    // combined total, for example four removals, or a single issue.
                    var deleteResult = await this._offlineStore.SyncDocumentDownloads.RemoveServerDeletedDocumentsAsync(context.OperationContext.Data.UserProfileConnectionId, workOrderDocumentDeleteIds);
                    this.LogDeleteProgress(SyncProgressRecordType.Documents, deleteResult, context.SyncResult, workOrderDocumentDeleteIds.Count);
                    results.AddRange(deleteResult);
                }

                await this.SaveDownloadErrorsIfAnyAsync(ErrorPathBuilder.ForGeneral(context.OperationContext.Data.UserProfileConnectionId), "Download WorkOrderDocuments and DocumentTemplates:", results);

                return results;
            }
        }

        /// <summary>
        /// The save work orders.
        /// </summary>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        private async Task<VelnoVel.Core.Notification> SaveWorkOrdersAsync(SyncServerDownloadsContext context)
        {
            using (new Measure("Saving Work Orders from server", LogLevel.Debug))
            {
                var results = new VelnoVel.Core.Notification();

                var insertOrUpdateWorkOrders = context.SyncBatch.ExtractUpdates<ServerWorkOrder>("WorkOrder");
                if (insertOrUpdateWorkOrders.Count > 0)
                {
                    Mxp.Logger.Debug("Sync: Found {0} work order updates from sync service", insertOrUpdateWorkOrders.Count);
                    // Work orders are mapped with the connection id and saved through the injected
                    // work order command. Its result carries a Notification and its own IsValid
                    // check.
                    var mappedInsertOrUpdateWorkOrders = insertOrUpdateWorkOrders.Select(x => x.AsWorkOrder(context.OperationContext.Data.UserProfileConnectionId)).ToList();
                    var saveResult = await this._saveWorkOrdersCommand.ExecuteAsync(new SaveDownloadsContext<WorkOrder>(context.OperationContext.Data.UserProfileConnectionId, mappedInsertOrUpdateWorkOrders));
                    
                    results.AddRange(saveResult.Notification);
                    if (!saveResult.IsValid())
                    {
                        Mxp.Logger.Error("Work Orders could not be saved from server: " + saveResult.Notification.ToString(","));
                    }

                    // The update and insert sets are read straight from SyncChangesCollection,
                    // matched by the WorkOrder type and by the char value of the Update or Insert
                    // change type. They are not taken from the mapped list.
                    var wosChanges =
                        context.SyncBatch.SyncChangesCollection
                               .Where(x => x.Type == "WorkOrder" && x.ChangeType == EnumExtensions.GetEnumEntityValue<char>(HttpSyncEntityChangeType.Update));
                    var wosNewChanges =
                        context.SyncBatch.SyncChangesCollection
                               .Where(x => x.Type == "WorkOrder" && x.ChangeType == EnumExtensions.GetEnumEntityValue<char>(HttpSyncEntityChangeType.Insert));

                    // The HashSets drop repeated ids, and Id.Value throws for a change with no id.
                    // Example: updates for work orders 10, 10 and 11 give the set {10, 11}.
                    var updatedWOs =
                        new HashSet<long>(wosChanges.Select(y => y.Id.Value));

                    var insertedWOs =
                        new HashSet<long>(
                            wosNewChanges.Select(y => y.Id.Value));

                    // The counted overload passes both sets to UpdateDownload only when the
                    // command succeeded. Otherwise one issue is counted and the sets are dropped.
                    this.LogDownloadProgress(SyncProgressRecordType.WorkOrders, saveResult.Notification, context.SyncResult, mappedInsertOrUpdateWorkOrders.Count, updatedWOs, insertedWOs);
                }

                var deletedItemServerIds = context.SyncBatch.ExtractDeletes("WorkOrder");
                if (deletedItemServerIds.Count > 0)
                {
                    Mxp.Logger.Debug("Sync: Found {0} deleted work orders from sync service", deletedItemServerIds.Count);
                    // Work order deletes receive the whole operation context rather than just the
                    // connection id. All ids go in one call, counted with
                    // deletedItemServerIds.Count.
                    var deleteResult = await this._offlineStore.SyncWorkOrderDownloadDeletes.RemoveServerDeletedWorkOrdersAsync(context.OperationContext, deletedItemServerIds);
                    this.LogDeleteProgress(SyncProgressRecordType.WorkOrders, deleteResult, context.SyncResult, deletedItemServerIds.Count);
                    results.AddRange(deleteResult);
                }

                // Only the general error path is used here, even though the failures concern
                // specific work orders.
                await this.SaveDownloadErrorsIfAnyAsync(ErrorPathBuilder.ForGeneral(context.OperationContext.Data.UserProfileConnectionId), "Download Work Orders:", results);

                return results;
            }
        }

        /// <summary>
        /// The save work order tasks.
        /// </summary>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        private async Task<VelnoVel.Core.Notification> SaveWorkOrderTasksAsync(SyncServerDownloadsContext context)
        {
            using (new Measure("Saving Work Order Tasks from server", LogLevel.Debug))
            {
                var results = new VelnoVel.Core.Notification();

                // The task list is materialised so the assertion, both mappings and the set below
                // all read the same items.
                var insertOrUpdateTasks = context.SyncBatch.ExtractUpdates<ServerWorkTask>("WorkOrderTask").ToList();
                if (insertOrUpdateTasks.Count > 0)
                {
                    Mxp.Logger.Debug("Sync: Found {0} work task updates from sync service", insertOrUpdateTasks.Count);
                    // Every task must carry both an Id and a ParentWorkOrderId. The .Value calls
                    // in the dictionary and the set depend on this assertion holding.
                    Check.Assert(insertOrUpdateTasks.All(x => x.Id.HasValue && x.ParentWorkOrderId.HasValue), () => "Downloaded task records must all have a value for Id and ParentWorkOrderId.");
                    var taskRecords = insertOrUpdateTasks.Select(task => task.AsWorkTask(context.OperationContext.Data.UserProfileConnectionId)).ToList();
                    // The dictionary is keyed by task server id, so two updates for the same task
                    // in one batch throw from ToDictionary before anything is saved. Each entry
                    // pairs the task id with its parent work order id for the store.
                    var serverTaskIds = insertOrUpdateTasks.ToDictionary(x => x.Id.Value, x => new ServerTaskData(x.Id.Value, x.ParentWorkOrderId.Value));
                    var saveResult = await this._offlineStore.SyncTaskDownloads.SaveDownloadedTasksAsync(context.OperationContext.Data.UserProfileConnectionId, taskRecords, serverTaskIds);
                    // The error is logged before the result is merged, and the merge happens after
                    // progress is logged. Neither order changes what ends up in results.
                    if (!saveResult.IsValid())
                    {
                        Mxp.Logger.Error("Work Order Tasks could not be saved from server: " + saveResult.ToString(","));
                    }

                    // Parent work orders of the changed tasks are passed as updated work order
                    // ids. Example: tasks under work orders 7, 7 and 9 give the set {7, 9}.
                    var updatedWos = new HashSet<long>(insertOrUpdateTasks.Select(y => y.ParentWorkOrderId.Value));
                    this.LogDownloadProgress(
                        SyncProgressRecordType.Tasks,
                        saveResult,
                        context.SyncResult,
                        taskRecords.Count,
                        updatedWorkOrderServerIds: updatedWos);
                    results.AddRange(saveResult);
                }

                var deletedItemServerIds = context.SyncBatch.ExtractDeletes("WorkOrderTask");
                if (deletedItemServerIds.Count > 0)
                {
                    Mxp.Logger.Debug("Sync: Found {0} work task deletes from sync service", deletedItemServerIds.Count);
                    // Task deletes go in one call, so one removal count or a single issue is
                    // recorded for the whole set.
                    var deleteResult = await this._offlineStore.SyncTaskDownloads.RemoveServerDeletedTasksAsync(context.OperationContext.Data.UserProfileConnectionId, deletedItemServerIds);
                    this.LogDeleteProgress(SyncProgressRecordType.Tasks, deleteResult, context.SyncResult, deletedItemServerIds.Count);
                    results.AddRange(deleteResult);
                }

                await this.SaveDownloadErrorsIfAnyAsync(ErrorPathBuilder.ForGeneral(context.OperationContext.Data.UserProfileConnectionId), "Download Work Tasks:", results);

                return results;
            }
        }

        /// <summary>
        /// The save work task labour.
        /// </summary>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        private async Task<VelnoVel.Core.Notification> SaveWorkTaskLabourAsync(SyncServerDownloadsContext context)
        {
            // This Measure, and the ones in the steps after it, take no log level argument.
            using (new Measure("Saving Work Task Labour from server"))
            {
                var results = new VelnoVel.Core.Notification();

                // Insert / Update labour records
                var insertOrUpdateItems = context.SyncBatch.ExtractUpdates<ServerWorkTaskLabour>("WorkTaskLabourItem").ToList();
                if (insertOrUpdateItems.Count > 0)
                {
                    Mxp.Logger.Debug("Sync: Found {0} work task labour updates from sync service", insertOrUpdateItems.Count);
                    // All four ids must be present on every labour record before mapping. The
                    // later WorkOrderId.Value relies on this.
                    Check.Assert(insertOrUpdateItems.All(x => x.Id.HasValue && x.ParentTaskId.HasValue && x.WorkOrderId.HasValue && x.StaffId.HasValue), () => "Downloaded labour records must all have a value for Id, ParentTaskId, WorkOrderId and StaffId");
                    var labourRecords = insertOrUpdateItems.Select(x => x.AsLabour(context.OperationContext.Data.UserProfileConnectionId)).ToList();
                    // Labour goes through the injected labour command instead of a repository, and
                    // its Notification is merged and judged like the others.
                    var saveResult = await this._saveLabourDownloadsCommand.ExecuteAsync(new SaveDownloadsContext<WorkTaskLabour>(context.OperationContext.Data.UserProfileConnectionId, labourRecords));
                    results.AddRange(saveResult.Notification);
                    if (!saveResult.IsValid())
                    {
                        Mxp.Logger.Error("Work Order Labour could not be saved from server: " + saveResult.Notification.ToString(","));
                    }

                    // Work orders touched by labour changes are handed on as updated ids. Example:
                    // two labour records on work order 5 add just {5}.
                    var updatedWos = new HashSet<long>(insertOrUpdateItems.Select(y => y.WorkOrderId.Value));
                    this.LogDownloadProgress(SyncProgressRecordType.Labour, saveResult.Notification, context.SyncResult, labourRecords.Count, updatedWorkOrderServerIds: updatedWos);
                }

                // Delete Labour Records
                var deletedItemServerIds = context.SyncBatch.ExtractDeletes("WorkTaskLabourItem");
                if (deletedItemServerIds.Count > 0)
                {
                    Mxp.Logger.Debug("Sync: Found {0} work labour deletes from sync service", deletedItemServerIds.Count);
                    // Labour deletes use the offline store directly, in one call, even though
                    // labour saves go through the command.
                    var deleteResult = await this._offlineStore.SyncLabourDownloads.RemoveServerDeletedLabourAsync(context.OperationContext.Data.UserProfileConnectionId, deletedItemServerIds);
                    this.LogDeleteProgress(SyncProgressRecordType.Labour, deleteResult, context.SyncResult, deletedItemServerIds.Count);
                    results.AddRange(deleteResult);
                }

                await this.SaveDownloadErrorsIfAnyAsync(ErrorPathBuilder.ForGeneral(context.OperationContext.Data.UserProfileConnectionId), "Download WorkTaskLabour:", results);

                return results;
            }
        }

        /// <summary>
        /// The save work task spares.
        /// </summary>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        private async Task<VelnoVel.Core.Notification> SaveWorkTaskSparesAsync(SyncServerDownloadsContext context)
        {
            using (new Measure("Saving Work Task Spares from server"))
            {
                var results = new VelnoVel.Core.Notification();
                
                var insertOrUpdateItems = context.SyncBatch.ExtractUpdates<ServerWorkTaskSpare>("WorkTaskSpare").ToList();
                if (insertOrUpdateItems.Count > 0)
                {
                    Mxp.Logger.Debug("Sync: Found {0} work task spare updates from sync service", insertOrUpdateItems.Count);
                    // Spares need Id, ParentTaskId and WorkOrderId on every record. Both the
                    // dictionary and the work order set below read them with .Value.
                    Check.Assert(insertOrUpdateItems.All(x => x.Id.HasValue && x.ParentTaskId.HasValue && x.WorkOrderId.HasValue), () => "Downloaded spare records must all have a value for Id, ParentTaskId and WorkOrderId.");
                    var spareRecords = insertOrUpdateItems.Select(x => x.AsWorkTaskSpare(context.OperationContext.Data.UserProfileConnectionId)).ToList();
                    // Keyed by spare server id, with each entry holding the spare, task and work
                    // order server ids. A duplicate spare id throws before the save.
                    var serverData = insertOrUpdateItems.ToDictionary(x => x.Id.Value, x => new ServerTaskDetailData(x.Id.Value, x.ParentTaskId.Value, x.WorkOrderId.Value));
                    var saveResult = await this._offlineStore.SyncSpareDownloads.SaveDownloadedSparesAsync(context.OperationContext.Data.UserProfileConnectionId, spareRecords, serverData);
                    results.AddRange(saveResult);
                    if (!saveResult.IsValid())
                    {
                        Mxp.Logger.Error("Work Order Spare could not be saved from server: " + saveResult.ToString(","));
                    }

                    // As with labour, the work orders that own the changed spares are reported as
                    // updated when the save succeeds.
                    var updatedWos = new HashSet<long>(insertOrUpdateItems.Select(y => y.WorkOrderId.Value));
                    this.LogDownloadProgress(SyncProgressRecordType.Spares, saveResult, context.SyncResult, spareRecords.Count, updatedWorkOrderServerIds: updatedWos);
                }

                var deletedItemServerIds = context.SyncBatch.ExtractDeletes("WorkTaskSpare");
                if (deletedItemServerIds.Count > 0)
                {
                    Mxp.Logger.Debug("Sync: Found {0} work spare deletes from sync service", deletedItemServerIds.Count);
                    // Spare deletes are sent as one batch and counted together.
                    var deleteResult = await this._offlineStore.SyncSpareDownloads.RemoveServerDeletedSparesAsync(context.OperationContext.Data.UserProfileConnectionId, deletedItemServerIds);
                    this.LogDeleteProgress(SyncProgressRecordType.Spares, deleteResult, context.SyncResult, deletedItemServerIds.Count);
                    results.AddRange(deleteResult);
                }

                await this.SaveDownloadErrorsIfAnyAsync(ErrorPathBuilder.ForGeneral(context.OperationContext.Data.UserProfileConnectionId), "Download WorkTaskSpares:", results);

                return results;
            }
        }

        /// <summary>
        /// Saves the work order downtimes.
        /// </summary>
        /// <param name="context">The sync context.</param>
        /// <returns>
        /// The <see cref="Task{Notification}"/>.
        /// </returns>
        private async Task<VelnoVel.Core.Notification> SaveWorkOrderDowntimesAsync(SyncServerDownloadsContext context)
        {
            using (new Measure("Saving WorkOrderDowntime from server"))
            {
                var results = new VelnoVel.Core.Notification();

                var insertOrUpdateItems =
                    context.SyncBatch.ExtractUpdates<ServerWorkOrderDowntime>(
                        "WorkOrderDowntime")
                        .ToList();

                if (insertOrUpdateItems.Count > 0)
                {
                    Mxp.Logger.Debug(
                        "Sync: Found {0} work order downtimes updates from sync service",
                        insertOrUpdateItems.Count);
                    // Downtimes must each have an Id and a ParentWorkOrderId, although the mapping
                    // below does not read those values here.
                    Check.Assert(insertOrUpdateItems.All(x => x.Id.HasValue && x.ParentWorkOrderId.HasValue), () => "Downloaded work order downtimes records must all have a value for Id and WorkOrderId.");
                    var workOrderDowntimeRecords =
                        insertOrUpdateItems
                            .Select(x => x.AsWorkOrderDowntime(context.OperationContext.Data.UserProfileConnectionId))
                            .ToList();

                    // Downtimes are saved through their injected command, with the records wrapped
                    // in a SaveDownloadsContext for the connection.
                    var saveResult = await this._saveWorkOrderDowntimesDownloadsCommand.ExecuteAsync(new SaveDownloadsContext<WorkOrderDowntime>(context.OperationContext.Data.UserProfileConnectionId, workOrderDowntimeRecords));
                    results.AddRange(saveResult.Notification);
                    if (!saveResult.IsValid())
                    {
                        Mxp.Logger.Error(
                            "Work Order Downtime could not be saved from server: " + saveResult.Notification.ToString(","));
                    }

                    // No work order id sets are passed, so downtime changes are counted without
                    // marking any work order as updated.
                    this.LogDownloadProgress(SyncProgressRecordType.WorkOrderDowntimes, saveResult.Notification, context.SyncResult, workOrderDowntimeRecords.Count);
                }

                var deletedItemServerIds =
                    context.SyncBatch.ExtractDeletes(
                        "WorkOrderDowntime");

                if (deletedItemServerIds.Count > 0)
                {
                    Mxp.Logger.Debug(
                        "Sync: Found {0} WorkOrderDowntimes deletes from sync service",
                        deletedItemServerIds.Count);
                    // All downtime deletes go to the store in one call, counted with the number of
                    // ids or as a single issue.
                    var deleteResult =
                        await
                        this._offlineStore
                            .SyncWorkOrderDowntimesDownloads
                            .RemoveServerDeletedWorkOrderDowntimesAsync(
                                context.OperationContext.Data.UserProfileConnectionId,
                                deletedItemServerIds);
                    this.LogDeleteProgress(SyncProgressRecordType.WorkOrderDowntimes, deleteResult, context.SyncResult, deletedItemServerIds.Count);
                    results.AddRange(deleteResult);
                }

                // Being the last step, this stored error is the final record written for the
                // batch.
                await
                    this.SaveDownloadErrorsIfAnyAsync(
                        ErrorPathBuilder.ForGeneral(context.OperationContext.Data.UserProfileConnectionId),
                        "Download WorkOrderDowntimes:", results);

                return results;
            }
        }

        /// <summary>
        /// Saves the work order Preconfigured Reasons.
        /// </summary>
        /// <param name="context">The sync context.</param>
        /// <returns>
        /// The <see cref="Task{Notification}"/>.
        /// </returns>
        private async Task<VelnoVel.Core.Notification> SaveWorkOrderPreconfiguredReasonsAsync(SyncServerDownloadsContext context)
        {
            using (new Measure("Saving WorkOrderPreconfiguredReasons from server"))
            {
                var results = new VelnoVel.Core.Notification();

                // Preconfigured reasons follow the reference-list flow: one batch save, then
                // deletes one id at a time.
                var insertOrUpdateWorkOrderPreconfiguredReasons = context.SyncBatch.ExtractUpdates<ServerWorkOrderPreconfiguredReason>("WorkOrderPreconfiguredReason");
                if (insertOrUpdateWorkOrderPreconfiguredReasons.Count > 0)
                {
                    Mxp.Logger.Debug("Sync: Found {0} WorkOrderPreconfiguredReason updates from sync service", insertOrUpdateWorkOrderPreconfiguredReasons.Count);
                    // Mapped without the connection id, which is passed only to the save call.
                    var mappedWorkOrderPreconfiguredReasons = insertOrUpdateWorkOrderPreconfiguredReasons.Select(x => x.AsWorkOrderPreconfiguredReason()).ToList();
                    var saveResult = await this._offlineStore.SyncWorkOrderPreconfiguredReasonDownloads.SaveDownloadedWorkOrderPreconfiguredReasonsAsync(context.OperationContext.Data.UserProfileConnectionId, mappedWorkOrderPreconfiguredReasons);
                    results.AddRange(saveResult);
                    if (!saveResult.IsValid())
                    {
                        Mxp.Logger.Error("WorkOrderPreconfiguredReasons could not be saved from server: " + saveResult.ToString(","));
                    }

                    this.LogDownloadProgress(SyncProgressRecordType.WorkOrderPreconfiguredReasons, saveResult, context.SyncResult, mappedWorkOrderPreconfiguredReasons.Count);
                }

                var deletedItemServerIds = context.SyncBatch.ExtractDeletes("WorkOrderPreconfiguredReason");
                if (deletedItemServerIds.Count > 0)
                {
                    Mxp.Logger.Debug("Sync: Found {0} WorkOrderPreconfiguredReasons deletes from sync service", deletedItemServerIds.Count);

                    // For each item, do a delete one at a time rather than passing the entire set in, in case an error occurs on 1 record we can keep going
                    foreach (var deleteItemId in deletedItemServerIds)
                    {
                        // Each reason is deleted individually, so a failure on one id is logged,
                        // counted as an issue and skipped past.
                        var deleteResult = await this._offlineStore.SyncWorkOrderPreconfiguredReasonDownloads.DeleteWorkOrderPreconfiguredReasonByServerIdAsync(context.OperationContext.Data.UserProfileConnectionId, deleteItemId);
                        results.AddRange(deleteResult);
                        if (!deleteResult.IsValid())
                        {
                            Mxp.Logger.Error(string.Format("WorkOrderPreconfiguredReason with Id {0} could not be deleted: {1}", deleteItemId, deleteResult.ToString(",")));
                        }
                        this.LogDeleteProgress(SyncProgressRecordType.WorkOrderPreconfiguredReasons, deleteResult, context.SyncResult);
                    }
                }

                await this.SaveDownloadErrorsIfAnyAsync(ErrorPathBuilder.ForGeneral(context.OperationContext.Data.UserProfileConnectionId), "Download WorkOrderPreconfiguredReasons:", results);
                return results;
            }
        }

        /// <summary>
        /// The save types of work.
        /// </summary>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        private async Task<VelnoVel.Core.Notification> SaveTypesOfWorkAsync(SyncServerDownloadsContext context)
        {
            using (new Measure("Saving TypesOfWork from server"))
            {
                var results = new VelnoVel.Core.Notification();

                // Types of work are read, mapped with AsTypeOfWork and saved as one batch.
                var insertOrUpdateTypesOfWork = context.SyncBatch.ExtractUpdates<ServerTypeOfWork>("TypeOfWork");
                if (insertOrUpdateTypesOfWork.Count > 0)
                {
                    Mxp.Logger.Debug("Sync: Found {0} type of work updates from sync service", insertOrUpdateTypesOfWork.Count);
                    var mappedTypesOfWork = insertOrUpdateTypesOfWork.Select(x => x.AsTypeOfWork()).ToList();
                    var saveResult = await this._offlineStore.SyncTypeOfWorkDownloads.SaveDownloadedTypesOfWorkAsync(context.OperationContext.Data.UserProfileConnectionId, mappedTypesOfWork);
                    results.AddRange(saveResult);
                    if (!saveResult.IsValid())
                    {
                        Mxp.Logger.Error("Types Of Work could not be saved from server: " + saveResult.ToString(","));
                    }

                    // The batch is counted under TypesOfWork, with its mapped count on success or
                    // one issue on failure.
                    this.LogDownloadProgress(SyncProgressRecordType.TypesOfWork, saveResult, context.SyncResult, mappedTypesOfWork.Count);
                }

                var deletedItemServerIds = context.SyncBatch.ExtractDeletes("TypeOfWork");
                if (deletedItemServerIds.Count > 0)
                {
                    Mxp.Logger.Debug("Sync: Found {0} type of work deletes from sync service", deletedItemServerIds.Count);

                    // For each item, do a delete one at a time rather than passing the entire set in, in case an error occurs on 1 record we can keep going
                    foreach (var deleteItemId in deletedItemServerIds)
                    {
                        // A type of work that fails to delete does not stop the loop. Its id
                        // appears in the error log line.
                        var deleteResult = await this._offlineStore.SyncTypeOfWorkDownloads.DeleteTypeOfWorkByServerIdAsync(context.OperationContext.Data.UserProfileConnectionId, deleteItemId);
                        results.AddRange(deleteResult);
                        if (!deleteResult.IsValid())
                        {
                            Mxp.Logger.Error(string.Format("Type Of Work with Id {0} could not be deleted: {1}", deleteItemId, deleteResult.ToString(",")));
                        }
                        this.LogDeleteProgress(SyncProgressRecordType.TypesOfWork, deleteResult, context.SyncResult);
                    }
                }

                await this.SaveDownloadErrorsIfAnyAsync(ErrorPathBuilder.ForGeneral(context.OperationContext.Data.UserProfileConnectionId), "Download TypesOfWork:", results);
                return results;
            }
        }

        /// <summary>
        /// The save system options applicable work order statuses.
        /// </summary>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        private async Task<VelnoVel.Core.Notification> SaveSystemOptionsApplicableWorkOrderStatusesAsync(SyncServerDownloadsContext context)
        {
            using (new Measure("Saving SystemOptionsApplicableWorkOrderStatuses from server"))
            {
                var results = new VelnoVel.Core.Notification();

                // System option work order statuses arrive under the entity name
                // ExpressFeedbackWorkOrderStatus. The same name is used to extract both updates
                // and deletes.
                var insertOrUpdateWorkOrderStatuses = context.SyncBatch.ExtractUpdates<ServerSystemOptionsApplicableWorkOrderStatus>("ExpressFeedbackWorkOrderStatus");
                if (insertOrUpdateWorkOrderStatuses.Count > 0)
                {
                    Mxp.Logger.Debug("Sync: Found {0} work order status updates from sync service", insertOrUpdateWorkOrderStatuses.Count);
                    var mappedWorkOrderStatuses = insertOrUpdateWorkOrderStatuses.Select(x => x.AsSystemOptionsApplicableWorkOrderStatus()).ToList();
                    var saveResult = await this._offlineStore.SyncSystemOptionsApplicableWorkOrderStatusDownloads.SaveDownloadedSystemOptionsApplicableWorkOrderStatusesAsync(context.OperationContext.Data.UserProfileConnectionId, mappedWorkOrderStatuses);
                    results.AddRange(saveResult);
                    if (!saveResult.IsValid())
                    {
                        Mxp.Logger.Error("Work Order Statuses could not be saved from server: " + saveResult.ToString(","));
                    }

                    // Saved statuses are reported under SystemOptionsApplicableWorkOrderStatuses,
                    // once for the whole batch.
                    this.LogDownloadProgress(SyncProgressRecordType.SystemOptionsApplicableWorkOrderStatuses, saveResult, context.SyncResult, mappedWorkOrderStatuses.Count);
                }

                var deletedItemServerIds = context.SyncBatch.ExtractDeletes("ExpressFeedbackWorkOrderStatus");
                if (deletedItemServerIds.Count > 0)
                {
                    Mxp.Logger.Debug("Sync: Found {0} work order status deletes from sync service", deletedItemServerIds.Count);

                    // For each item, do a delete one at a time rather than passing the entire set in, in case an error occurs on 1 record we can keep going
                    foreach (var deleteItemId in deletedItemServerIds)
                    {
                        // Status deletes are sent one id at a time, each merged and counted on its
                        // own.
                        var deleteResult = await this._offlineStore.SyncSystemOptionsApplicableWorkOrderStatusDownloads.DeleteSystemOptionsApplicableWorkOrderStatusByServerIdAsync(context.OperationContext.Data.UserProfileConnectionId, deleteItemId);
                        results.AddRange(deleteResult);
                        if (!deleteResult.IsValid())
                        {
                            Mxp.Logger.Error(string.Format("Work Order Status with Id {0} could not be deleted: {1}", deleteItemId, deleteResult.ToString(",")));
                        }
                        this.LogDeleteProgress(SyncProgressRecordType.SystemOptionsApplicableWorkOrderStatuses, deleteResult, context.SyncResult);
                    }
                }

                await this.SaveDownloadErrorsIfAnyAsync(ErrorPathBuilder.ForGeneral(context.OperationContext.Data.UserProfileConnectionId), "Download SystemOptionsApplicableWorkOrderStatuses:", results);
                return results;
            }
        }

        /// <summary>
        /// The save Mobile profile.
        /// </summary>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        private async Task<VelnoVel.Core.Notification> SaveMobileProfileAsync(SyncServerDownloadsContext context)
        {
            // The notification is created outside the feature check, so a disabled feature returns
            // it empty.
            var results = new VelnoVel.Core.Notification();
            // With the Configurability feature off, the batch's MobileProfile entries are ignored
            // and nothing is counted or stored.
            if (Mxp.App.Features.IsEnabled("Configurability"))
            {
                using (new Measure("Saving Mobile Profile from server"))
                {
                    // Updates and deletes are both read first, because either one triggers the
                    // same action: downloading the full profile again.
                    var insertOrUpdateMobileProfile = context.SyncBatch.ExtractUpdates<ServerWorkManagerProfile>("MobileProfile").ToList();
                    var deletedItemServerIds = context.SyncBatch.ExtractDeletes("MobileProfile");
                    if (insertOrUpdateMobileProfile.Count > 0
                        || deletedItemServerIds.Count > 0)
                    {
                        // The logged count covers updates only, even when a delete triggered the
                        // refresh.
                        Mxp.Logger.Debug("Sync: Found {0} mobile profile updates from sync service", insertOrUpdateMobileProfile.Count);
                        // The profile is fetched from the express feedback service rather than
                        // built from the batch entries. Fetch problems are written into results.
                        var profile = await this._expressFeedbackService.GetMobileProfileAsync(context.OperationContext, results);
                        if (!results.IsValid())
                        {
                            Mxp.Logger.Error("Get Mobile Profile failed: " + results.ToString(","));
                        }

                        // A fetch that succeeds but returns a null profile saves nothing, yet it
                        // still counts as one download below.
                        if (results.IsValid() && profile != null)
                        {
                            results.AddRange(
                                await
                                this._offlineStore.Profiles.SaveProfileAsync(
                                    context.OperationContext.Data.UserProfileConnectionId,
                                    profile));
                            // InvalidateProfile is called on the context data only after a
                            // successful save, so a failed save does not invalidate it.
                            if (results.IsValid())
                            {
                                context.OperationContext.Data.InvalidateProfile();
                            }
                            else
                            {
                                Mxp.Logger.Error("Mobile Profile could not be saved: " + results.ToString(","));
                            }
                        }

                        // The profile is counted once, however many updates and deletes arrived,
                        // judged on the fetch and the save together.
                        this.LogDownloadProgress(SyncProgressRecordType.MobileProfile, results, context.SyncResult);
                    }

                    // The error save sits inside the feature check, so nothing is stored when the
                    // feature is off.
                    await this.SaveDownloadErrorsIfAnyAsync(ErrorPathBuilder.ForGeneral(context.OperationContext.Data.UserProfileConnectionId), "Download Mobile Profile:", results);
                }
            }

            return results;
        }

        /// <summary>
        /// The save time loss reasons.
        /// </summary>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        private async Task<VelnoVel.Core.Notification> SaveTimeLossReasonsAsync(SyncServerDownloadsContext context)
        {
            using (new Measure("Saving TimeLossReasons from server"))
            {
                var results = new VelnoVel.Core.Notification();

                // Time loss reasons are extracted, mapped without the connection id and saved as
                // one batch.
                var insertOrUpdateTimeLossReasons = context.SyncBatch.ExtractUpdates<ServerTimeLossReason>("TimeLossReason");
                if (insertOrUpdateTimeLossReasons.Count > 0)
                {
                    Mxp.Logger.Debug("Sync: Found {0} time loss reason updates from sync service", insertOrUpdateTimeLossReasons.Count);
                    var mappedTimeLossReasons = insertOrUpdateTimeLossReasons.Select(x => x.AsTimeLossReason()).ToList();
                    var saveResult = await this._offlineStore.SyncTimeLossReasonDownloads.SaveDownloadedTimeLossReasonsAsync(context.OperationContext.Data.UserProfileConnectionId, mappedTimeLossReasons);
                    results.AddRange(saveResult);
                    if (!saveResult.IsValid())
                    {
                        Mxp.Logger.Error("Time Loss Reasons could not be saved from server: " + saveResult.ToString(","));
                    }

                    // On success the mapped count is reported under TimeLossReasons; on failure
                    // one issue is counted.
                    this.LogDownloadProgress(SyncProgressRecordType.TimeLossReasons, saveResult, context.SyncResult, mappedTimeLossReasons.Count);
                }

                var deletedItemServerIds = context.SyncBatch.ExtractDeletes("TimeLossReason");
                if (deletedItemServerIds.Count > 0)
                {
                    Mxp.Logger.Debug("Sync: Found {0} time loss reason deletes from sync service", deletedItemServerIds.Count);

                    // For each item, do a delete one at a time rather than passing the entire set in, in case an error occurs on 1 record we can keep going
                    foreach (var deleteItemId in deletedItemServerIds)
                    {
                        // Each time loss reason is deleted on its own, so one failed id does not
                        // stop the rest of the loop.
                        var deleteResult = await this._offlineStore.SyncTimeLossReasonDownloads.DeleteTimeLossReasonByServerIdAsync(context.OperationContext.Data.UserProfileConnectionId, deleteItemId);
                        results.AddRange(deleteResult);
                        if (!deleteResult.IsValid())
                        {
                            Mxp.Logger.Error(string.Format("Time Loss Reason with Id {0} could not be deleted: {1}", deleteItemId, deleteResult.ToString(",")));
                        }
                        this.LogDeleteProgress(SyncProgressRecordType.TimeLossReasons, deleteResult, context.SyncResult);
                    }
                }

                // This error record is written even if only deletes failed, because it is judged
                // on the merged results of the save and all deletes.
                await this.SaveDownloadErrorsIfAnyAsync(ErrorPathBuilder.ForGeneral(context.OperationContext.Data.UserProfileConnectionId), "Download TimeLossReasons:", results);
                return results;
            }
        }
    }
}
