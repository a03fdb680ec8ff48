/*
 * Handles download-delete conflicts for a task of a work order, through three hooks of
 * SyncRecordConflictHandlerBase. PersistSyncRecord queues a WorkOrderTask delete change carrying
 * the server id, and saves a DownloadDelete error under the task's error path. ResolveSyncRecord
 * removes the errors at that path and deletes the given sync record by id.
 * ResolveSyncRecordFromCache returns the first cached record for this work order and task with the
 * requested change type whose other child ids are all null. Repository results accumulate in the
 * shared Notification.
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
    public class SyncRecordConflictHandlerForWorkTask : SyncRecordConflictHandlerBase, ISyncRecordConflictHandlerForWorkTask
    {
        #region Constructors

        public SyncRecordConflictHandlerForWorkTask(IWorkOrderErrorsRepository errorsRepository, ISyncRecordRepository syncRecordRepository, ISyncRecordsCache syncRecordsCache)
            : base(errorsRepository, syncRecordRepository, syncRecordsCache)
        {
        }

        #endregion

        #region SyncRecordConflictHandlerBase

        protected override void ResolveSyncRecord(IDbConnection connection, WorkOrderConflictContext context, SyncRecord currentSyncRecord, Notification results)
        {
            // AssertIsTrue receives results and the field name for a missing WorkTaskId.
            AssertIsTrue(context.WorkTaskId.HasValue, "WorkTaskId", results);

            // The task error path here must match the one built in PersistSyncRecord, or errors
            // saved there stay behind after resolving.
            results.AddRange(ErrorsRepository.DeleteErrors(connection, ErrorPathBuilder.ForTask(context.UserProfileConnectionId, context.WorkOrderId, context.WorkTaskId.Value), ErrorType.DownloadDelete));

            // Id.Value throws when currentSyncRecord has no id, so only saved records can be
            // resolved.
            results.AddRange(SyncRecordRepository.Delete(connection, currentSyncRecord.Id.Value));
        }

        protected override void PersistSyncRecord(IDbConnection connection, WorkOrderConflictContext context, Notification results)
        {
            AssertIsTrue(context.WorkTaskId.HasValue, "WorkTaskId", results);
            var syncRecord = SyncRecord.CreateForWorkTask(context.WorkOrderId, context.WorkTaskId.Value);
            // The entity is named WorkOrderTask in both Type and Class; ChangeType is the Delete
            // member's character form.
            syncRecord.Content = new HttpSyncEntityBatchChangeContainer
            {
                Id = context.ServerId,
                Type = "WorkOrderTask",
                Class = "WorkOrderTask",
                ChangeType = SyncRecordChangeType.Delete.GetEnumEntityValue<char>(),
                ChangedOn = SystemTime.Now()
            };

            // The error is saved before the sync record, both on the same connection, so results
            // lists the error outcome first.
            results.AddRange(ErrorsRepository.SaveError(connection, ErrorPathBuilder.ForTask(context.UserProfileConnectionId, context.WorkOrderId, context.WorkTaskId.Value), ErrorType.DownloadDelete, AppResources.MessageDownloadTaskDeleteError));

            results.AddRange(SyncRecordRepository.Save(connection, syncRecord));
        }

        protected override SyncRecord ResolveSyncRecordFromCache(WorkOrderConflictContext context, SyncRecordChangeType changeType)
        {
            // For WorkTaskId 12, this returns the first record with TaskId 12 on this work order
            // whose document, spare, labour and downtime ids are null and whose change type
            // matches; otherwise it returns null.
            return SyncRecordsCache.Records.FirstOrDefault(x => x.WorkOrderId == context.WorkOrderId && x.TaskId == context.WorkTaskId && x.DocumentId == null && x.TaskSpareId == null && x.TaskLabourId == null && x.WorkOrderDowntimeId == null && x.Content.ChangeType == changeType.GetEnumEntityValue<char>());
        }

        #endregion
    }
}
