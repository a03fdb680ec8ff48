/*
 * Keeps local work order downtime records in step with offline edits and server uploads. An
 * offline save resolves the time loss reason to a local id, inserts the base row if the record is
 * new, then writes an offline-state row and a SaveWorkOrderDowntime change log entry. A delete
 * either logs a DeleteWorkOrderDowntime entry for a record the server knows, or removes an
 * offline-only record and its pending save entries at once. After upload, the Confirm methods
 * clear offline state, upload errors and deleted rows unless another change log snapshot still
 * needs them. Multi-step writes open a transaction point and release it only when the notification
 * stays valid, and changes are announced through Messenger events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories.Builders;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    /// <summary>
    /// Each record lives in two tables: WorkOrderDowntimes holds the base row, and
    /// WorkOrderDowntimesOfflineState holds edits not yet confirmed by the server, keyed by
    /// WorkOrderDowntimeId.
    /// </summary>
    public class WorkOrderDowntimesRepository : RepositoryBase, IWorkOrderDowntimesRepository
    {
        /// <summary>
        /// Holds the pending change entries that drive uploads, and is read here to decide whether
        /// rows can be cleaned up after a confirmation.
        /// </summary>
        private readonly IChangeLogRepository _changeLogRepository;
        /// <summary>
        /// Upload errors are stored under a path built from profile connection id, parent work
        /// order id and downtime id, so the same three values must be used when clearing them.
        /// </summary>
        private readonly IWorkOrderErrorsRepository _errorsRepository;
        private readonly ReferenceModelSqlBuilder _referenceModelSqlBuilder = new ReferenceModelSqlBuilder();
        private readonly WorkOrderDowntimesSqlBuilder _sqlBuilder = new WorkOrderDowntimesSqlBuilder();

        public WorkOrderDowntimesRepository(IDbStore dbStore,
            IChangeLogRepository changeLogRepository,
            IWorkOrderErrorsRepository errorsRepository)
            : base(dbStore)
        {
            _changeLogRepository = changeLogRepository;
            _errorsRepository = errorsRepository;
        }

        /// <summary>
        /// Runs after the server accepts one save entry. The stored record is fetched first, so the
        /// caller's uploaded record only supplies the ServerId. The caller passes the connection,
        /// and this method does not open a repository task of its own.
        /// </summary>
        public Notification ConfirmUpload(IDbConnection connection, WorkOrderChangeLogEntry entry, WorkOrderDowntime uploadedWorkOrderDowntimeRecord)
        {
            Notification notification = new Notification();
            WorkOrderDowntime workOrderDowntimeRecord = FetchWorkOrderDowntimeById(connection, entry.WorkOrderDowntimeId.Value, notification);
            List<WorkOrderChangeLogEntry> changeLogEntries = _changeLogRepository.FetchWorkOrderChangeLog(connection, entry.WorkOrderId);
            string lastTransactionPoint = connection.SaveTransactionPoint();
            // True when another snapshot still has a save pending for the same downtime. Example:
            // the log holds this entry and one later save with a different SnapshotId, so the
            // count is 1 and the local edits stay in place for that later upload.
            var keepWorkOrderDowntimeRecord = changeLogEntries.Count(x => (x.SnapshotId != entry.SnapshotId &&
                                             x.WorkOrderDowntimeId == workOrderDowntimeRecord.Id &&
                                             x.Change == ChangeType.SaveWorkOrderDowntime)) > 0;

            if (entry.Change == ChangeType.SaveWorkOrderDowntime && !keepWorkOrderDowntimeRecord)
            {
                // An existing ServerId is never overwritten. Only a record created offline takes
                // the id the server assigned.
                if (!workOrderDowntimeRecord.ServerId.HasValue)
                {
                    workOrderDowntimeRecord.ServerId = uploadedWorkOrderDowntimeRecord.ServerId;
                }
                // Passing false writes the stored values back with an update, so the base row now
                // carries the ServerId. After that, the offline-state row is no longer needed.
                SaveBaseWorkOrderDowntime(connection, workOrderDowntimeRecord, false);
                connection.Execute(SqlConstants.SqlDeleteWorkOrderDowntimesOfflineState, workOrderDowntimeRecord.Id);
            }

            // Upload errors for this record are cleared even when the record is kept for a later
            // snapshot.
            notification.AddRange(_errorsRepository.DeleteErrors(connection, ErrorPathBuilder.ForWorkOrderDowntime(workOrderDowntimeRecord.UserProfileConnectionId, workOrderDowntimeRecord.ParentId.Value, workOrderDowntimeRecord.Id.Value), ErrorType.Upload));
            if (notification.IsValid())
            {
                connection.Release(lastTransactionPoint);
            }

            return notification;
        }

        /// <summary>
        /// Runs after the server accepts a delete entry. Local rows are removed only here, because
        /// DeleteWorkOrderDowntime keeps them for records the server knows.
        /// </summary>
        public Notification ConfirmWorkOrderDowntimeDeleteUpload(IDbConnection connection, WorkOrderChangeLogEntry entry, WorkOrderDowntime uploadedWorkOrderDowntimeRecord)
        {
            string lastTransactionPoint = connection.SaveTransactionPoint();
            Notification notification = new Notification();
            // The entry being confirmed is left out, so the count below sees only other pending
            // changes.
            List<WorkOrderChangeLogEntry> changeLogEntries = _changeLogRepository.FetchWorkOrderChangeLog(connection, entry.WorkOrderId).Where(x => x.SnapshotId != entry.SnapshotId).ToList();
            // Yields null when the entry names no downtime. In that case the error cleanup below
            // is skipped.
            WorkOrderDowntime workOrderDowntime = !entry.WorkOrderDowntimeId.HasValue ? null : FetchWorkOrderDowntimeById(connection, uploadedWorkOrderDowntimeRecord.Id.Value, notification);

            // Rows are dropped only if no other delete entry is pending for the same downtime.
            // Otherwise they stay until that entry is confirmed.
            if (entry.Change == ChangeType.DeleteWorkOrderDowntime && changeLogEntries.Count(x => x.Change == ChangeType.DeleteWorkOrderDowntime && x.WorkOrderDowntimeId.Value.Equals(entry.WorkOrderDowntimeId.Value)) == 0)
            {
                DeleteWorkOrderDowntimeFromStore(connection, workOrderDowntime);
            }

            if (notification.IsValid() && workOrderDowntime != null)
            {
                notification.AddRange(_errorsRepository.DeleteErrors(connection, ErrorPathBuilder.ForWorkOrderDowntime(workOrderDowntime.UserProfileConnectionId, workOrderDowntime.ParentId.Value, workOrderDowntime.Id.Value), ErrorType.Upload));
            }

            if (notification.IsValid())
            {
                connection.Release(lastTransactionPoint);
            }

            return notification;
        }

        /// <summary>
        /// The check passes for zero and any positive UserProfileConnectionId, and fails only for
        /// negative values.
        /// </summary>
        public async Task<Notification> DeleteWorkOrderDowntimeAsync(WorkOrderDowntime workOrderDowntime)
        {
            Check.ArgumentNotNull(workOrderDowntime);
            Check.Assert(workOrderDowntime.UserProfileConnectionId >= 0, () => "UserProfileConnectionId must have a value.");
            Notification notification = new Notification();
            return await RunRepositoryTaskAsync((connection, n) => DeleteWorkOrderDowntime(connection, workOrderDowntime, n), notification, "Work Order Downtimes Repository: Deleting work order downtime");
        }

		public List<WorkOrderDowntime> FetchWorkOrderDowntimes(IDbConnection connection, int workOrderId, Notification results)
		{
			SqlBuilderResult sqlBuilderResult = _sqlBuilder.CreateWorkOrderDowntimesSelectSqlByWorkOrderId(workOrderId);
			List<WorkOrderDowntime> downtimes = connection.Query<WorkOrderDowntime>(sqlBuilderResult.Statement, sqlBuilderResult.Parameters);
			return downtimes;
        }

        public async Task<WorkOrderDowntime> FetchWorkOrderDowntimeByIdAsync(int id, Notification results)
        {
            string errorMessage = "Work Order Downtimes Repository: Fetching Work Order Downtime";
            return await RunRepositoryTaskAsync((connection, notification) => FetchWorkOrderDowntimeById(connection, id, notification), results, errorMessage);
        }

        /// <summary>
        /// Returns the first matching row, or null when the id has no row. Callers such as
        /// UndoOfflineWorkOrderDowntimeChangesAsync rely on the null to tell that a record is gone.
        /// </summary>
        public WorkOrderDowntime FetchWorkOrderDowntimeById(IDbConnection connection, int id, Notification results)
        {
            SqlBuilderResult sqlBuilderResult = _sqlBuilder.CreateSelectStatementById(id);
            WorkOrderDowntime workOrderDowntime = connection.Query<WorkOrderDowntime>(sqlBuilderResult.Statement, sqlBuilderResult.Parameters).FirstOrDefault();
            return workOrderDowntime;
        }

        public async Task<List<WorkOrderDowntime>> FetchWorkOrderDowntimesAsync(int workOrderId, Notification results)
        {
            string errorMessage = $"WorkOrderDowntime Repository: Fetch WorkOrderDowntimes for Work Order={workOrderId}";
            return await RunRepositoryTaskAsync((connection, notification) => FetchWorkOrderDowntimes(connection, workOrderId, results), results, errorMessage);
        }

        /// <summary>
        /// Goes through the batch path, so a single save gets the same transaction and event
        /// handling as a list.
        /// </summary>
        public async Task<Notification> SaveOfflineWorkOrderDowntimeAsync(WorkOrderDowntime workOrderDowntime)
        {
            List<WorkOrderDowntime> downtimes = new List<WorkOrderDowntime> {workOrderDowntime};
            return await SaveOfflineWorkOrderDowntimesAsync(downtimes);
        }

        /// <summary>
        /// The whole batch shares one transaction point. The loop stops at the first record that
        /// makes the notification invalid, and in that case no release and no updated event follow.
        /// </summary>
        public async Task<Notification> SaveOfflineWorkOrderDowntimesAsync(List<WorkOrderDowntime> workOrderDowntimes)
        {
            string errorMessage = "WorkOrderDowntimes Repository: Saving " +
                                  workOrderDowntimes.Count + " WorkOrderDowntimes";
            return await RunRepositoryTaskAsync(connection =>
            {
                var results = new Notification();
                string lastTransactionPoint = connection.SaveTransactionPoint();
                foreach (WorkOrderDowntime workOrderDowntime in workOrderDowntimes)
                {
                    // Runs before the insert so that TimeLossReasonId already holds a local id
                    // when the base row is written.
                    PrepareTimeLossReasons(connection, workOrderDowntime);
                    // A record that already has an Id keeps its base row untouched. Its edits go
                    // only into the offline-state row until the upload is confirmed.
                    if (workOrderDowntime.Id == null)
                    {
                        SaveBaseWorkOrderDowntime(connection, workOrderDowntime, true);
                    }
                    SaveWorkOrderDowntimeOfflineState(connection, workOrderDowntime, results);
                    if (!results.IsValid())
                    {
                        break;
                    }
                }

                if (results.IsValid())
                {
                    connection.Release(lastTransactionPoint);
                    RaiseWorkOrderDowntimesUpdatedEvent(workOrderDowntimes, false);
                }
                return results;
            }, errorMessage);
        }

        /// <summary>
        /// Reverts one pending change. The steps are: drop the change log entry, drop the offline
        /// state, delete the base row only when it has no ServerId, then clear upload errors for
        /// the record.
        /// </summary>
        public async Task<Notification> UndoOfflineWorkOrderDowntimeChangesAsync(int userProfileConnectionId, WorkOrderChangeLogEntry changeLogEntry)
        {
            string errorMessage = "Work Order Downtime Repository:  Undo offline work order downtime changes";
            return await RunRepositoryTaskAsync(connection =>
            {
                string lastTransactionPoint = connection.SaveTransactionPoint();
                _changeLogRepository.DeleteWorkOrderChangeLogEntry(connection, changeLogEntry);
                connection.Execute("DELETE FROM WorkOrderDowntimesOfflineState WHERE (WorkOrderDowntimeId = ?)", changeLogEntry.WorkOrderDowntimeId);
                // This removes only records created offline. A row the server knows survives and
                // falls back to its stored values.
                connection.Execute("DELETE FROM WorkOrderDowntimes WHERE (Id = ?) AND (ServerId IS NULL)", changeLogEntry.WorkOrderDowntimeId);
                _errorsRepository.DeleteErrors(connection, ErrorPathBuilder.ForWorkOrderDowntime(userProfileConnectionId, changeLogEntry.WorkOrderId, changeLogEntry.WorkOrderDowntimeId.Value), ErrorType.Upload);

                // The refetch decides which event to raise. A surviving row is announced as
                // updated, and a removed one as deleted.
                WorkOrderDowntime workOrderDowntime = FetchWorkOrderDowntimeById(connection, changeLogEntry.WorkOrderDowntimeId.Value, new Notification());
                if (workOrderDowntime != null)
                {
                    RaiseWorkOrderDowntimesUpdatedEvent(new List<WorkOrderDowntime> {workOrderDowntime}, false);
                }
                else
                {
                    RaiseWorkOrderDowntimeDeletedEvent(changeLogEntry.WorkOrderDowntimeId.Value);
                }
                // The release here does not depend on any notification.
                connection.Release(lastTransactionPoint);
            }, errorMessage);
        }
        
        /// <summary>
        /// A record with a ServerId is only marked for deletion by a new change log entry, and its
        /// rows stay until ConfirmWorkOrderDowntimeDeleteUpload runs.
        /// </summary>
        private Notification DeleteWorkOrderDowntime(IDbConnection connection, WorkOrderDowntime workOrderDowntime, Notification notification)
        {
            if (workOrderDowntime.ServerId.HasValue)
            {
                WorkOrderChangeLogEntry changeLogEntry = new WorkOrderChangeLogEntry
                {
                    WorkOrderId = workOrderDowntime.ParentId.Value,
                    Change = ChangeType.DeleteWorkOrderDowntime,
                    ChangeDate = SystemTime.Now(),
                    WorkOrderDowntimeId = workOrderDowntime.Id,
                    SnapshotId = Guid.NewGuid()
                };
                _changeLogRepository.SaveWorkOrderChangeLogEntry(connection, changeLogEntry, notification);
            }
            else
            {
                // For a record created offline, all its pending save entries are dropped so none is
                // uploaded. Nothing is deleted if no such entry exists.
                foreach (WorkOrderChangeLogEntry dirtyChangeLogEntry in _changeLogRepository.FetchWorkOrderChangeLog(connection, workOrderDowntime.ParentId.Value).Where(x => x.WorkOrderDowntimeId == workOrderDowntime.Id && x.Change == ChangeType.SaveWorkOrderDowntime).ToList())
                {
                    _changeLogRepository.DeleteWorkOrderChangeLogEntry(connection, dirtyChangeLogEntry);
                }
                DeleteWorkOrderDowntimeFromStore(connection, workOrderDowntime);
            }

            // The deleted event is raised in both branches, so listeners drop the record before
            // any upload happens.
            RaiseWorkOrderDowntimeDeletedEvent(workOrderDowntime.Id.Value);

            return notification;
        }

        /// <summary>
        /// Removes the offline-state row first, then the base row, both keyed by the local Id.
        /// </summary>
        private void DeleteWorkOrderDowntimeFromStore(IDbConnection connection, WorkOrderDowntime workOrderDowntime)
        {
            connection.Execute(SqlConstants.SqlDeleteWorkOrderDowntimesOfflineState, workOrderDowntime.Id);
            connection.Execute(SqlConstants.SqlDeleteWorkOrderDowntimes, workOrderDowntime.Id);
        }

        private void RaiseWorkOrderDowntimeDeletedEvent(int downtimeId)
        {
            Messenger.Publish(new WorkOrderDowntimeDeletedEvent(this, downtimeId));
        }

        private void RaiseWorkOrderDowntimesUpdatedEvent(List<WorkOrderDowntime> workOrderDowntimes, bool updateFromServer)
        {
            Messenger.Publish(new WorkOrderDowntimesUpdatedEvent(this, new CollectionUpdatedEventArgs<WorkOrderDowntime>(workOrderDowntimes, updateFromServer)));
        }

        /// <summary>
        /// With newWorkOrderDowntime true, the generated key is written back into
        /// workOrderDowntime.Id, and the offline-state and change log steps that follow use that
        /// key.
        /// </summary>
        private void SaveBaseWorkOrderDowntime(IDbConnection connection, WorkOrderDowntime workOrderDowntime, bool newWorkOrderDowntime)
        {
            if (newWorkOrderDowntime)
            {
                SqlBuilderResult insert = _sqlBuilder.CreateInsertStatement(workOrderDowntime);
                connection.Execute(insert.Statement, insert.Parameters);
                workOrderDowntime.Id = connection.GetAutoIncrementPrimaryKey("WorkOrderDowntimes");
            }
            else
            {
                SqlBuilderResult update = _sqlBuilder.CreateUpdateStatement(workOrderDowntime);
                connection.Execute(update.Statement, update.Parameters);
            }
        }
        
        /// <summary>
        /// Creates the offline-state row if it is missing, or overwrites it if present. Every call
        /// also appends a new change log entry, so repeated saves leave one entry per save.
        /// ConfirmUpload's keep check depends on those extra entries.
        /// </summary>
        private void SaveWorkOrderDowntimeOfflineState(IDbConnection connection,
            WorkOrderDowntime workOrderDowntime,
            Notification results)
        {
            // The EXISTS query yields 0 or 1, which is read as a bool.
            bool downtimeOfflineStateExists = connection.ExecuteScalar<bool>(SqlConstants.SqlWorkOrderDowntimeOfflineStateExists, workOrderDowntime.Id);
            if (!downtimeOfflineStateExists)
            {
                connection.Execute(SqlConstants.SqlInsertWorkOrderDowntimesOfflineState,
                    workOrderDowntime.Id,
                    workOrderDowntime.TimeLossReasonId, 
                    workOrderDowntime.DownFrom, 
                    workOrderDowntime.DownTo, 
                    workOrderDowntime.Duration, 
                    workOrderDowntime.Notes);
            }
            else
            {
                connection.Execute(SqlConstants.SqlUpdateWorkOrderDowntimesOfflineState,
                    workOrderDowntime.TimeLossReasonId, 
                    workOrderDowntime.DownFrom, 
                    workOrderDowntime.DownTo, 
                    workOrderDowntime.Duration, 
                    workOrderDowntime.Notes, 
                    workOrderDowntime.Id);
            }
            // A fresh SnapshotId per save keeps each entry distinct, and the Confirm methods use
            // it to tell the current entry from the others.
            WorkOrderChangeLogEntry changeLogEntry = new WorkOrderChangeLogEntry
            {
                WorkOrderId = workOrderDowntime.ParentId.Value,
                Change = ChangeType.SaveWorkOrderDowntime,
                ChangeDate = SystemTime.Now(),
                WorkOrderDowntimeId = workOrderDowntime.Id,
                SnapshotId = Guid.NewGuid()
            };
            _changeLogRepository.SaveWorkOrderChangeLogEntry(connection, changeLogEntry, results);
        }

        /// <summary>
        /// Without a server-side reason id, the local reason is cleared to null. Otherwise it is
        /// replaced by the matching local reference id.
        /// </summary>
        private void PrepareTimeLossReasons(IDbConnection connection, WorkOrderDowntime downtimeRecord)
        {
            downtimeRecord.TimeLossReasonId = !downtimeRecord.TimeLossReasonServerId.HasValue ? null : MergeReferenceData<TimeLossReason>(connection, downtimeRecord);
        }


        /// <summary>
        /// Maps the reason's server id to a local row in the table mapped for T, inserting a row
        /// the first time. Example: server id 12 has no local row, so a row is inserted and its new
        /// key, say 5, is returned. A later call with 12 finds and returns 5 without inserting.
        /// </summary>
        private int MergeReferenceData<T>(IDbConnection connection, WorkOrderDowntime workOrderDowntime) where T : class, IReferenceModel, new()
        {
            string tableName = ReferenceModelMap.GetDatabaseTableName<T>();
            T referenceModel = workOrderDowntime.AsReferenceModel<WorkOrderDowntime, T>();
            int? mobileReferenceId = FetchMobileIdForServerId(connection, referenceModel.UserProfileConnectionId.Value, tableName, referenceModel.ServerId);

            if (!mobileReferenceId.HasValue)
            {
                SqlBuilderResult insert = _referenceModelSqlBuilder.CreateReferenceDataInsertStatement(referenceModel);
                connection.Execute(insert.Statement, insert.Parameters);
                int mobileId = connection.GetAutoIncrementPrimaryKey(tableName);
                return mobileId;
            }
            return mobileReferenceId.Value;
        }

        /// <summary>
        /// All statements use positional ? parameters, so the arguments must be passed in the
        /// column order written here.
        /// </summary>
        private static class SqlConstants
        {
            public const string SqlDeleteWorkOrderDowntimes = "DELETE FROM WorkOrderDowntimes WHERE (Id = ?)";
            public const string SqlDeleteWorkOrderDowntimesOfflineState = "DELETE FROM WorkOrderDowntimesOfflineState WHERE (WorkOrderDowntimeId = ?)";
            public const string SqlInsertWorkOrderDowntimesOfflineState = "INSERT INTO WorkOrderDowntimesOfflineState(WorkOrderDowntimeId, TimeLossReasonId, DownFrom, DownTo, Duration, Notes) VALUES(?,?,?,?,?,?)";
            /// <summary>
            /// The Id comes last in this update, after the five values, which matches the argument
            /// order in SaveWorkOrderDowntimeOfflineState.
            /// </summary>
            public const string SqlUpdateWorkOrderDowntimesOfflineState = @"
                
                UPDATE WorkOrderDowntimesOfflineState
                        SET  
                            TimeLossReasonId = ?, 
                            DownFrom = ?, 
                            DownTo = ?, 
                            Duration = ?, 
                            Notes = ?
                    WHERE
                        (WorkOrderDowntimeId = ?)";
            public const string SqlWorkOrderDowntimeOfflineStateExists = "SELECT EXISTS(SELECT 1 FROM WorkOrderDowntimesOfflineState WOD WHERE (WOD.WorkOrderDowntimeId = ?))";
            public const string SqlDeleteOfflineInsertedWorkOrderDowntime = "DELETE FROM WorkOrderDowntimes WHERE (Id = ?) AND (ServerId IS NULL)";
        }
    }
}
