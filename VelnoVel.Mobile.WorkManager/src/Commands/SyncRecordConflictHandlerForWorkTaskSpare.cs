/*
 * Records and clears delete conflicts for a single work task spare within a work order.
 * PersistSyncRecord builds a delete-type sync record for the spare and saves it, along with a
 * DownloadDelete error at the spare's error path, through the given connection. ResolveSyncRecord
 * undoes that pair by deleting the errors at the same path and then the sync record by its id.
 * ResolveSyncRecordFromCache finds the cached record for the spare with a given change type. The
 * repository results in the first two methods are appended to the shared results notification.
 */
using System.Linq;
using VelnoVel.Core;
using VelnoVel.Core.Net.Http.Formatting;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Cache;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    public class SyncRecordConflictHandlerForWorkTaskSpare : SyncRecordConflictHandlerBase, ISyncRecordConflictHandlerForWorkTaskSpare
    {
        #region Constructors

        public SyncRecordConflictHandlerForWorkTaskSpare(IWorkOrderErrorsRepository errorsRepository, ISyncRecordRepository syncRecordRepository, ISyncRecordsCache syncRecordsCache) : base(errorsRepository, syncRecordRepository, syncRecordsCache)
        {
        }

        #endregion

        #region Methods

        protected override void ResolveSyncRecord(IDbConnection connection, WorkOrderConflictContext context, SyncRecord currentSyncRecord, VelnoVel.Core.Notification results)
        {
            AssertIsTrue(context.WorkTaskSpareId != null, "WorkTaskSpareId", results);
            // The error path is built from the same three values used when saving, so this removes
            // the error that PersistSyncRecord wrote.
            results.AddRange(ErrorsRepository.DeleteErrors(connection, ErrorPathBuilder.ForTaskSpare(context.UserProfileConnectionId, context.WorkOrderId, context.WorkTaskSpareId.Value), ErrorType.DownloadDelete));
            results.AddRange(SyncRecordRepository.Delete(connection, currentSyncRecord.Id.Value));
        }

        protected override void PersistSyncRecord(IDbConnection connection, WorkOrderConflictContext context, VelnoVel.Core.Notification results)
        {
            AssertIsTrue(context.WorkTaskSpareId != null, "WorkTaskSpareId", results);

            var syncRecord = SyncRecord.CreateForWorkTaskSpare(context.WorkOrderId, context.WorkTaskSpareId.Value);

            // The content marks a delete of the server-side entity identified by ServerId, stamped
            // with the current SystemTime.
            syncRecord.Content = new HttpSyncEntityBatchChangeContainer
            {
                Id = context.ServerId,
                Type = "WorkTaskSpare",
                Class = "WorkTaskSpare",
                ChangeType = SyncRecordChangeType.Delete.GetEnumEntityValue<char>(),
                ChangedOn = SystemTime.Now()
            };

            results.AddRange(ErrorsRepository.SaveError(connection, ErrorPathBuilder.ForTaskSpare(context.UserProfileConnectionId, context.WorkOrderId, context.WorkTaskSpareId.Value), ErrorType.DownloadDelete, AppResources.MessageDownloadSpareDeleteError));
            results.AddRange(SyncRecordRepository.Save(connection, syncRecord));
        }

        protected override SyncRecord ResolveSyncRecordFromCache(WorkOrderConflictContext context, SyncRecordChangeType changeType)
        {
            // The other identifier fields must be null so that records for the work order's tasks,
            // labour, documents or downtime, which may share the WorkOrderId, are not mistaken for
            // a spare record. FirstOrDefault returns null when nothing matches.
            return SyncRecordsCache.Records.FirstOrDefault(x => x.WorkOrderId == context.WorkOrderId && x.TaskId == null && x.DocumentId == null && x.TaskLabourId == null &&
                                                                x.TaskSpareId == context.WorkTaskSpareId && x.WorkOrderDowntimeId == null &&
                                                                x.Content.ChangeType == changeType.GetEnumEntityValue<char>());
        }

        #endregion
    }
}
