/*
 * Handles download-delete conflicts for a work order itself, through three hooks of
 * SyncRecordConflictHandlerBase. PersistSyncRecord queues a WorkOrder delete change carrying the
 * server id and the current time, and first saves a DownloadDelete error under the work order's
 * error path. ResolveSyncRecord undoes this by removing DownloadDelete errors at that same path
 * and deleting the given sync record by id. ResolveSyncRecordFromCache looks in the in-memory
 * cache for a work-order-level record of a given change type. Every repository outcome is appended
 * to the shared Notification.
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
    public class SyncRecordConflictHandlerForWorkOrder : SyncRecordConflictHandlerBase, ISyncRecordConflictHandlerForWorkOrder
    {
        #region Constructors

        public SyncRecordConflictHandlerForWorkOrder(IWorkOrderErrorsRepository errorsRepository, ISyncRecordRepository syncRecordRepository, ISyncRecordsCache syncRecordsCache)
            : base(errorsRepository, syncRecordRepository, syncRecordsCache)
        {
        }

        #endregion

        #region SyncRecordConflictHandlerBase

        protected override void ResolveSyncRecord(IDbConnection connection, WorkOrderConflictContext context, SyncRecord currentSyncRecord, Notification results)
        {
            // The path is built from the same two values as in PersistSyncRecord, so this removes
            // the error saved there; changing either side alone would leave errors behind.
            results.AddRange(ErrorsRepository.DeleteErrors(connection, ErrorPathBuilder.ForWorkOrder(context.UserProfileConnectionId, context.WorkOrderId), ErrorType.DownloadDelete));

            // Id.Value throws when the record has no id, so currentSyncRecord must be one that was
            // already saved.
            results.AddRange(SyncRecordRepository.Delete(connection, currentSyncRecord.Id.Value));
        }

        protected override void PersistSyncRecord(IDbConnection connection, WorkOrderConflictContext context, Notification results)
        {
            var syncRecord = SyncRecord.CreateForWorkOrder(context.WorkOrderId);
            // ChangeType holds the Delete member's character form, which is the same form
            // ResolveSyncRecordFromCache compares against.
            syncRecord.Content = new HttpSyncEntityBatchChangeContainer
            {
                Id = context.ServerId,
                Type = "WorkOrder",
                Class = "WorkOrder",
                ChangeType = SyncRecordChangeType.Delete.GetEnumEntityValue<char>(),
                ChangedOn = SystemTime.Now()
            };

            // The error is saved before the sync record on the same connection, so their
            // notifications appear in results in that order.
            results.AddRange(ErrorsRepository.SaveError(connection, ErrorPathBuilder.ForWorkOrder(context.UserProfileConnectionId, context.WorkOrderId), ErrorType.DownloadDelete, AppResources.MessageDeleteWorkOrderFailed));

            results.AddRange(SyncRecordRepository.Save(connection, syncRecord));
        }

        protected override SyncRecord ResolveSyncRecordFromCache(WorkOrderConflictContext context, SyncRecordChangeType changeType)
        {
            // Returns the first cached record for this work order that has no task, document,
            // labour, spare or downtime id and has the matching change type character, or null.
            // For example, a record with TaskId 5 on the same work order is skipped.
            return SyncRecordsCache.Records.FirstOrDefault(x => x.WorkOrderId == context.WorkOrderId && x.TaskId == null && x.DocumentId == null && x.TaskLabourId == null && x.TaskSpareId == null && x.WorkOrderDowntimeId == null && x.Content.ChangeType == changeType.GetEnumEntityValue<char>());
        }

        #endregion
    }
}
