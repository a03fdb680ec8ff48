/*
 * Handles download-delete conflicts for a downtime entry of a work order, through three hooks of
 * SyncRecordConflictHandlerBase. PersistSyncRecord queues a WorkOrderDowntime delete change and
 * saves a DownloadDelete error under the downtime's error path. ResolveSyncRecord removes errors
 * at that path and deletes the given sync record by id. Both write hooks first need
 * context.WorkOrderDowntimeId: when it is null, they pass the field name to AssertIsTrue and
 * return without writing. ResolveSyncRecordFromCache finds a cached record for the same work order
 * and downtime id with the requested change type, and all other child ids null.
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
    public class SyncRecordConflictHandlerForWorkOrderDowntime : SyncRecordConflictHandlerBase, ISyncRecordConflictHandlerForWorkOrderDowntime
    {
        #region Constructors

        public SyncRecordConflictHandlerForWorkOrderDowntime(IWorkOrderErrorsRepository errorsRepository, ISyncRecordRepository syncRecordRepository, ISyncRecordsCache syncRecordsCache)
            : base(errorsRepository, syncRecordRepository, syncRecordsCache)
        {
        }

        #endregion

        #region SyncRecordConflictHandlerBase

        /// <summary>
        /// Here the persisting hook comes before the resolving one in the source; the base class,
        /// not this order, decides when each runs.
        /// </summary>
        protected override void PersistSyncRecord(IDbConnection connection, WorkOrderConflictContext context, Notification results)
        {
            // The return after this check keeps WorkOrderDowntimeId.Value from being read when it
            // is null, which would throw.
            AssertIsTrue(context.WorkOrderDowntimeId.HasValue, "WorkOrderDowntimeId", results);
            if (!context.WorkOrderDowntimeId.HasValue)
                return;
            var syncRecord = SyncRecord.CreateForWorkOrderDowntime(context.WorkOrderId, context.WorkOrderDowntimeId.Value);
            // ChangedOn comes from SystemTime.Now(), and ChangeType is the Delete member's
            // character form that the cache lookup compares against.
            syncRecord.Content = new HttpSyncEntityBatchChangeContainer
            {
                Id = context.ServerId,
                Type = "WorkOrderDowntime",
                Class = "WorkOrderDowntime",
                ChangeType = SyncRecordChangeType.Delete.GetEnumEntityValue<char>(),
                ChangedOn = SystemTime.Now()
            };

            // The path is built from the connection id, the work order id and the downtime id,
            // exactly as in ResolveSyncRecord, so the two hooks address the same error.
            results.AddRange(ErrorsRepository.SaveError(connection, ErrorPathBuilder.ForWorkOrderDowntime(context.UserProfileConnectionId, context.WorkOrderId, context.WorkOrderDowntimeId.Value), ErrorType.DownloadDelete, AppResources.MessageDownloadWorkOrderDowntimeDeleteError));

            results.AddRange(SyncRecordRepository.Save(connection, syncRecord));
        }

        protected override void ResolveSyncRecord(IDbConnection connection, WorkOrderConflictContext context, SyncRecord currentSyncRecord, Notification results)
        {
            // This is the same guard as in PersistSyncRecord: with no downtime id, no errors or
            // records are deleted.
            AssertIsTrue(context.WorkOrderDowntimeId.HasValue, "WorkOrderDowntimeId", results);
            if (!context.WorkOrderDowntimeId.HasValue)
                return;

            results.AddRange(ErrorsRepository.DeleteErrors(connection, ErrorPathBuilder.ForWorkOrderDowntime(context.UserProfileConnectionId, context.WorkOrderId, context.WorkOrderDowntimeId.Value), ErrorType.DownloadDelete));

            // currentSyncRecord must have an Id, because Id.Value throws on a record that has
            // none.
            results.AddRange(SyncRecordRepository.Delete(connection, currentSyncRecord.Id.Value));
        }

        protected override SyncRecord ResolveSyncRecordFromCache(WorkOrderConflictContext context, SyncRecordChangeType changeType)
        {
            // For WorkOrderDowntimeId 3, this matches a record with downtime 3 and no task,
            // document, spare or labour id. A record for the same downtime that also has a TaskId
            // is skipped, and null is returned when nothing matches.
            return SyncRecordsCache.Records.FirstOrDefault(x => x.WorkOrderId == context.WorkOrderId && x.WorkOrderDowntimeId == context.WorkOrderDowntimeId && x.TaskId == null && x.DocumentId == null && x.TaskSpareId == null && x.TaskLabourId == null && x.Content.ChangeType == changeType.GetEnumEntityValue<char>());
        }

        #endregion
    }
}
