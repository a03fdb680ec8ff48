/*
 * Handles download-delete conflicts for a labour item of a work order, through three hooks of
 * SyncRecordConflictHandlerBase. PersistSyncRecord queues a WorkTaskLabourItem delete change and
 * saves a DownloadDelete error under the labour item's error path. ResolveSyncRecord removes the
 * errors at that path and deletes the given sync record by id. Both hooks build the path from the
 * connection id, the work order id and the labour id, passing null as the task argument.
 * ResolveSyncRecordFromCache looks up the cached record by work order, labour id and change type,
 * and requires TaskId to be null.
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
    public class SyncRecordConflictHandlerForWorkTaskLabour : SyncRecordConflictHandlerBase, ISyncRecordConflictHandlerForWorkTaskLabour
    {
        #region Constructors

        public SyncRecordConflictHandlerForWorkTaskLabour(IWorkOrderErrorsRepository errorsRepository, ISyncRecordRepository syncRecordRepository, ISyncRecordsCache syncRecordsCache)
            : base(errorsRepository, syncRecordRepository, syncRecordsCache)
        {
        }

        #endregion

        #region SyncRecordConflictHandlerBase

        protected override void ResolveSyncRecord(IDbConnection connection, WorkOrderConflictContext context, SyncRecord currentSyncRecord, Notification results)
        {
            // AssertIsTrue is given results and the field name when WorkTaskLabourId is missing.
            AssertIsTrue(context.WorkTaskLabourId.HasValue, "WorkTaskLabourId", results);

            // The task argument is null here and in PersistSyncRecord alike; if it is changed on
            // one side only, the saved error and the deleted error no longer share a path.
            results.AddRange(ErrorsRepository.DeleteErrors(connection, ErrorPathBuilder.ForTaskLabour(context.UserProfileConnectionId, context.WorkOrderId, null, context.WorkTaskLabourId.Value), ErrorType.DownloadDelete));

            // currentSyncRecord needs an Id, since Id.Value throws on a record that has none.
            results.AddRange(SyncRecordRepository.Delete(connection, currentSyncRecord.Id.Value));
        }

        protected override void PersistSyncRecord(IDbConnection connection, WorkOrderConflictContext context, Notification results)
        {
            AssertIsTrue(context.WorkTaskLabourId.HasValue, "WorkTaskLabourId", results);
            var syncRecord = SyncRecord.CreateForWorkTaskLabour(context.WorkOrderId, context.WorkTaskLabourId.Value);
            // The entity is named WorkTaskLabourItem in both Type and Class, and ChangedOn is
            // taken from SystemTime.Now().
            syncRecord.Content = new HttpSyncEntityBatchChangeContainer
            {
                Id = context.ServerId,
                Type = "WorkTaskLabourItem",
                Class = "WorkTaskLabourItem",
                ChangeType = SyncRecordChangeType.Delete.GetEnumEntityValue<char>(),
                ChangedOn = SystemTime.Now()
            };

            // The error uses the labour-specific message and is saved before the sync record, so
            // its notifications come first in results.
            results.AddRange(ErrorsRepository.SaveError(connection, ErrorPathBuilder.ForTaskLabour(context.UserProfileConnectionId, context.WorkOrderId, null, context.WorkTaskLabourId.Value), ErrorType.DownloadDelete, AppResources.MessageDownloadLabourDeleteError));
            results.AddRange(SyncRecordRepository.Save(connection, syncRecord));
        }

        protected override SyncRecord ResolveSyncRecordFromCache(WorkOrderConflictContext context, SyncRecordChangeType changeType)
        {
            // A record matches only when TaskId is null and TaskLabourId equals the context's
            // labour id, e.g. 9, with no document, spare or downtime id and the requested change
            // type. A labour record that also carries a TaskId is skipped.
            return SyncRecordsCache.Records.FirstOrDefault(x => x.WorkOrderId == context.WorkOrderId && x.TaskId == null && x.DocumentId == null && x.TaskLabourId == context.WorkTaskLabourId && x.TaskSpareId == null && x.WorkOrderDowntimeId == null && x.Content.ChangeType == changeType.GetEnumEntityValue<char>());
        }

        #endregion
    }
}
