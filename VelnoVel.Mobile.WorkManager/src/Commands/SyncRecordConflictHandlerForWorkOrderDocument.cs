/*
 * Handles download-delete conflicts for a document attached to a work order, through three hooks
 * of SyncRecordConflictHandlerBase. PersistSyncRecord queues a WorkOrderFile delete change and
 * saves a matching DownloadDelete error. ResolveSyncRecord removes that error and deletes the
 * given sync record by id. Both write hooks first need context.WorkDocumentId: when it is null,
 * they pass the field name to AssertIsTrue and return without touching the database. Errors are
 * keyed by a document path built from the connection id, the work order id and the document id.
 * ResolveSyncRecordFromCache matches records on the work order and the document together.
 */
using System.Linq;
using VelnoVel.Core.Net.Http.Formatting;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Cache;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Core;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    public class SyncRecordConflictHandlerForWorkOrderDocument : SyncRecordConflictHandlerBase, ISyncRecordConflictHandlerForWorkOrderDocument
    {
        #region Constructors

        public SyncRecordConflictHandlerForWorkOrderDocument(IWorkOrderErrorsRepository errorsRepository, ISyncRecordRepository syncRecordRepository, ISyncRecordsCache syncRecordsCache)
            : base(errorsRepository, syncRecordRepository, syncRecordsCache)
        {
        }

        #endregion

        #region SyncRecordConflictHandlerBase

        protected override void ResolveSyncRecord(IDbConnection connection, WorkOrderConflictContext context, SyncRecord currentSyncRecord, Notification results)
        {
            // AssertIsTrue is given results and the field name; the explicit check after it is
            // what skips the deletes, since reading WorkDocumentId.Value on null throws.
            AssertIsTrue(context.WorkDocumentId.HasValue, "WorkDocumentId", results);
            if (!context.WorkDocumentId.HasValue)
                return;

            // This uses the same document path as in PersistSyncRecord, so the error saved there
            // is the one removed here.
            results.AddRange(ErrorsRepository.DeleteErrors(connection, ErrorPathBuilder.ForDocument(context.UserProfileConnectionId, context.WorkOrderId, context.WorkDocumentId.Value), ErrorType.DownloadDelete));

            results.AddRange(SyncRecordRepository.Delete(connection, currentSyncRecord.Id.Value));
        }

        protected override void PersistSyncRecord(IDbConnection connection, WorkOrderConflictContext context, Notification results)
        {
            AssertIsTrue(context.WorkDocumentId.HasValue, "WorkDocumentId", results);
            if (!context.WorkDocumentId.HasValue)
                return;
            // The record is created only after the guard, so Value is known to be set here and
            // below.
            var syncRecord = SyncRecord.CreateForWorkOrderDocument(context.WorkOrderId, context.WorkDocumentId.Value);
            // The entity is named WorkOrderFile in both Type and Class, and the server id is taken
            // from the context.
            syncRecord.Content = new HttpSyncEntityBatchChangeContainer
            {
                Id = context.ServerId,
                Type = "WorkOrderFile",
                Class = "WorkOrderFile",
                ChangeType = SyncRecordChangeType.Delete.GetEnumEntityValue<char>(),
                ChangedOn = SystemTime.Now()
            };

            // This message differs from the work-order one; the error is saved before the sync
            // record, so its notifications come first.
            results.AddRange(ErrorsRepository.SaveError(connection, ErrorPathBuilder.ForDocument(context.UserProfileConnectionId, context.WorkOrderId, context.WorkDocumentId.Value), ErrorType.DownloadDelete, AppResources.MessageDownloadDocumentDeleteError));

            results.AddRange(SyncRecordRepository.Save(connection, syncRecord));
        }

        protected override SyncRecord ResolveSyncRecordFromCache(WorkOrderConflictContext context, SyncRecordChangeType changeType)
        {
            // With WorkDocumentId 7, this matches only records whose DocumentId is 7 and whose
            // task, spare, labour and downtime ids are null; with a null WorkDocumentId, it
            // matches records that have no document id.
            return SyncRecordsCache.Records.FirstOrDefault(x => x.WorkOrderId == context.WorkOrderId && x.TaskId == null && x.DocumentId == context.WorkDocumentId && x.TaskSpareId == null && x.TaskLabourId == null && x.WorkOrderDowntimeId == null && x.Content.ChangeType == changeType.GetEnumEntityValue<char>());
        }

        #endregion
    }
}
