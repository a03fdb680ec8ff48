/*
 * Keeps labour records of work-order tasks in the local database and tracks edits made offline
 * until they are uploaded. A user's edit maps the staff member to a local row, inserts the labour
 * row if it has no Id, writes the edited values to WorkTaskLabourOfflineState and logs a
 * SaveTaskLabour change-log entry. After upload, ConfirmLabourItemUpload either folds the edit
 * into the base row or only records the ServerId, then clears upload errors;
 * UndoOfflineWorkTaskLabourChangesAsync discards the edit instead. Each write path opens a
 * transaction point first and publishes updated or deleted events through Mxp.Messenger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories.Builders;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public class WorkTaskLabourRepository : RepositoryBase, IWorkTaskLabourRepository
    {
        private readonly IChangeLogRepository _changeLogRepository;
        private readonly IWorkOrderErrorsRepository _errorsRepository;
        private readonly ReferenceModelSqlBuilder _referenceModelSqlBuilder = new ReferenceModelSqlBuilder();
        private readonly WorkTaskLabourSqlBuilder _sqlBuilder = new WorkTaskLabourSqlBuilder();

        public WorkTaskLabourRepository(IDbStore dbStore, IChangeLogRepository changeLogRepository, IWorkOrderErrorsRepository errorsRepository) : base(dbStore)
        {
            _changeLogRepository = changeLogRepository;
            _errorsRepository = errorsRepository;
        }

        /// <summary>
        /// Takes the uploaded change-log entry and the record the upload returned;
        /// entry.TaskLabourId must have a value and name a stored labour row for this profile.
        /// </summary>
        public Notification ConfirmLabourItemUpload(int userProfileConnectionId, IDbConnection connection, WorkOrderChangeLogEntry entry, WorkTaskLabour uploadedLabourRecord)
        {
            var notification = new Notification();

            var workTaskLabour = FetchWorkTaskLabourById(connection, userProfileConnectionId, entry.TaskLabourId.Value);
            var entries = _changeLogRepository.FetchWorkOrderChangeLog(connection, entry.WorkOrderId);

            var transactionPoint = connection.SaveTransactionPoint();

            // If no other SaveTaskLabour created locally for the same record are in the ChangeLog then it is safe to assume this was the last
            // change made to the item therefore we can consider it's state up to date as it was uploaded
            var moreRecentTaskLabourSaveEntriesExist = entries.Count(x => x.SnapshotId != entry.SnapshotId && x.TaskLabourId == workTaskLabour.Id && x.Change == ChangeType.SaveTaskLabour) > 0;
            // The count ignores dates, so any other SaveTaskLabour entry for the record blocks
            // this branch: with saves logged under snapshots A and B, confirming A counts B and
            // only stores the ServerId.
            if (entry.Change == ChangeType.SaveTaskLabour && !moreRecentTaskLabourSaveEntriesExist)
            {
                if (workTaskLabour.StaffMemberId.HasValue)
                {
                    workTaskLabour.ServerStaffMemberId = null;
                }

                // An existing ServerId is kept; the uploaded one fills it only when the local row
                // has none, as for a row first inserted offline.
                if (!workTaskLabour.ServerId.HasValue)
                {
                    workTaskLabour.ServerId = uploadedLabourRecord.ServerId;
                }

                // Rewrites the base row by its mobile Id from the fetched record, then deletes the
                // offline state so the record no longer carries a pending edit.
                SaveWorkTaskLabourBaseRecord(connection, workTaskLabour, false);
                connection.Execute(SqlConstants.SqlDeleteWorkTaskLabourOfflineState, workTaskLabour.Id);
            }
            else
            {
                // Another save for the record is still pending, so its offline state is kept and
                // only the server id is stored, keyed by the uploaded record's Id.
                connection.Execute("UPDATE WorkTaskLabour SET ServerId = ? WHERE Id = ?", uploadedLabourRecord.ServerId, uploadedLabourRecord.Id);
            }

            // Clears Upload errors under the record's error path, built from the fetched row's
            // profile, work order, parent task and Id, and merges any problems from that delete
            // into the result.
            notification.AddRange(_errorsRepository.DeleteErrors(connection, ErrorPathBuilder.ForTaskLabour(workTaskLabour.UserProfileConnectionId.Value, workTaskLabour.WorkOrderId.Value, workTaskLabour.ParentId, workTaskLabour.Id.Value), ErrorType.Upload));
            // The transaction point is released only when the result is still valid after the
            // error delete.
            if (notification.IsValid())
            {
                connection.Release(transactionPoint);
            }

            return notification;
        }

        public List<WorkTaskLabour> FetchWorkTaskLabourByWorkOrder(IDbConnection connection, int workOrderId, Notification results)
        {
            var builderResult = _sqlBuilder.CreateSelectStatementByWorkOrder(workOrderId);
            return connection.Query<WorkTaskLabour>(builderResult.Statement, builderResult.Parameters);
        }

        /// <summary>
        /// Runs the synchronous query through RunRepositoryTaskAsync, passing the caller's results
        /// and a title naming the work order.
        /// </summary>
        public async Task<List<WorkTaskLabour>> FetchWorkTaskLabourByWorkOrderAsync(int workOrderId, Notification results)
        {
            var taskTitle = $"Work Task Labour Repository: Fetching WorkTaskLabour for Work Order={workOrderId}";
            return await RunRepositoryTaskAsync(
                (connection, notification) => FetchWorkTaskLabourByWorkOrder(connection, workOrderId, results),
                results,
                taskTitle);
        }

        public async Task<Notification> SaveLabourItemOfflineChangeAsync(int userProfileConnectionId, WorkTaskLabour labourItemSavedByUser)
        {
            // The record must be non-null and belong to userProfileConnectionId before any
            // database work starts.
            Check.ArgumentNotNull(labourItemSavedByUser);
            Check.Assert(userProfileConnectionId == labourItemSavedByUser.UserProfileConnectionId, () => "UserProfileConnectionId must have the same value as UserProfile ");

            return await RunRepositoryTaskAsync(connection =>
                {
                    var notification = new Notification();

                    var transactionPoint = connection.SaveTransactionPoint();
                    // Runs first so the local StaffMemberId is set before the row is inserted and
                    // before it is copied into the offline state.
                    PrepareStaffMembers(connection, labourItemSavedByUser);

                    // A record without Id has never been stored, so it is inserted and receives
                    // its new Id, which the offline state and change-log entry below are keyed by.
                    if (!labourItemSavedByUser.Id.HasValue)
                    {
                        SaveWorkTaskLabourBaseRecord(connection, labourItemSavedByUser, true);
                    }

                    SaveWorkTaskLabourOfflineState(connection, labourItemSavedByUser, notification);

                    // Release and the updated event, flagged as not from the server, happen only
                    // when saving the change-log entry left the result valid.
                    if (notification.IsValid())
                    {
                        connection.Release(transactionPoint);
                        RaiseWorkTaskLabourUpdatedEvent(new List<WorkTaskLabour> { labourItemSavedByUser }, false);
                    }

                    return notification;
                },
                "Work Task Labour Repository: Saving change to labour item by user");
        }

        /// <summary>
        /// Discards one offline edit: removes its change-log entry, its offline state and, when the
        /// row was created offline, the row itself, then tells listeners what is left.
        /// </summary>
        public async Task<Notification> UndoOfflineWorkTaskLabourChangesAsync(int userProfileConnectionId, WorkOrderChangeLogEntry changeLogEntry)
        {
            var taskTitle = "Work Order Task Labour Repository:  Undo offline work order task labour changes";

            return await RunRepositoryTaskAsync(
                connection =>
                {
                    var transactionPoint = connection.SaveTransactionPoint();
                    _changeLogRepository.DeleteWorkOrderChangeLogEntry(connection, changeLogEntry);

                    connection.Execute(SqlConstants.SqlDeleteWorkTaskLabourOfflineState, changeLogEntry.TaskLabourId);
                    // The ServerId IS NULL condition limits the delete to rows never uploaded, so
                    // a server-known record stays with its base-table values.
                    connection.Execute(SqlConstants.SqlDeleteOfflineInsertedWorkTaskLabour, userProfileConnectionId, changeLogEntry.TaskLabourId);

                    _errorsRepository.DeleteErrors(connection, ErrorPathBuilder.ForTaskLabour(userProfileConnectionId, changeLogEntry.WorkOrderId, changeLogEntry.TaskId, changeLogEntry.TaskLabourId.Value), ErrorType.Upload);

                    // Re-reading after the deletes decides the event: a surviving row is published
                    // as updated, a removed one as deleted by its Id.
                    var workTaskLabour = FetchWorkTaskLabourById(connection, userProfileConnectionId, changeLogEntry.TaskLabourId.Value);
                    if (workTaskLabour != null)
                    {
                        RaiseWorkTaskLabourUpdatedEvent(new List<WorkTaskLabour> { workTaskLabour }, false);
                    }
                    else
                    {
                        RaiseWorkTaskLabourDeletedEvent(changeLogEntry.TaskLabourId.Value);
                    }

                    connection.Release(transactionPoint);
                },
                taskTitle);
        }

        /// <summary>
        /// Returns null when no row matches both the profile and the mobile Id.
        /// </summary>
        private WorkTaskLabour FetchWorkTaskLabourById(IDbConnection connection, int userProfileConnectionId, int id)
        {
            var builderResult = _sqlBuilder.CreateSelectStatementById(userProfileConnectionId, id);
            return connection.Query<WorkTaskLabour>(builderResult.Statement, builderResult.Parameters).FirstOrDefault();
        }

        /// <summary>
        /// Resolves a server staff member id to a local StaffMembers Id and writes it to
        /// StaffMemberId; with no server id the record is left unchanged.
        /// </summary>
        private void PrepareStaffMembers(IDbConnection connection, WorkTaskLabour labourRecord)
        {
            if (labourRecord.ServerStaffMemberId == null)
            {
                return;
            }

            var staffMember = labourRecord.AsReferenceModel<WorkTaskLabour, StaffMember>();
            var mobileStaffMemberId = FetchMobileIdForServerId(connection, staffMember.UserProfileConnectionId.Value, "StaffMembers", labourRecord.ServerStaffMemberId.Value);
            // No local row yet, so a StaffMembers row is inserted from the reference model and its
            // auto-increment key becomes the record's StaffMemberId.
            if (mobileStaffMemberId == null)
            {
                var builder = _referenceModelSqlBuilder.CreateReferenceDataInsertStatement(staffMember);
                connection.Execute(builder.Statement, builder.Parameters);
                var newId = connection.GetAutoIncrementPrimaryKey("StaffMembers");
                labourRecord.StaffMemberId = newId;
                return;
            }

            labourRecord.StaffMemberId = mobileStaffMemberId.Value;
        }

        private void RaiseWorkTaskLabourDeletedEvent(int workTaskLabourId)
        {
            Mxp.Messenger.Publish(new WorkTaskLabourDeletedEvent(this, workTaskLabourId));
        }

        /// <summary>
        /// updateFromServer tells listeners whether the change came from the server; every call in
        /// this class passes false.
        /// </summary>
        private void RaiseWorkTaskLabourUpdatedEvent(List<WorkTaskLabour> workTaskLabour, bool updateFromServer)
        {
            Mxp.Messenger.Publish(new WorkTaskLabourUpdatedEvent(this, new CollectionUpdatedEventArgs<WorkTaskLabour>(workTaskLabour, updateFromServer)));
        }

        /// <summary>
        /// Inserts when newRecord is true and writes the generated key back to labour.Id; otherwise
        /// updates the row matched by its mobile Id, which must already be set.
        /// </summary>
        private void SaveWorkTaskLabourBaseRecord(IDbConnection connection, WorkTaskLabour labour, bool newRecord)
        {
            if (newRecord)
            {
                var builderResult = _sqlBuilder.CreateInsertStatement(labour);
                connection.Execute(builderResult.Statement, builderResult.Parameters);
                labour.Id = connection.GetAutoIncrementPrimaryKey("WorkTaskLabour");
            }
            else
            {
                var builderResult = _sqlBuilder.CreateUpdateStatementByMobileId(labour);
                connection.Execute(builderResult.Statement, builderResult.Parameters);
            }
        }

        private void SaveWorkTaskLabourOfflineState(IDbConnection connection, WorkTaskLabour labour, Notification results)
        {
            // Keeps one offline-state row per labour Id; arguments follow the placeholder order,
            // so Id comes first for the insert and last, in the WHERE, for the update.
            var exists = connection.ExecuteScalar<bool>(SqlConstants.SqlWorkTaskLabourOfflineStateExists, labour.Id);
            if (!exists)
            {
                connection.Execute(
                    SqlConstants.SqlInsertWorkTaskLabourOfflineState,
                    labour.Id,
                    labour.StaffMemberId,
                    labour.EstimatedDurationInMinutes,
                    labour.PerformedOn,
                    labour.NormalTime,
                    labour.Overtime1,
                    labour.Overtime2,
                    labour.Overtime3);
            }
            else
            {
                connection.Execute(
                    SqlConstants.SqlUpdateWorkTaskLabourOfflineState,
                    labour.StaffMemberId,
                    labour.EstimatedDurationInMinutes,
                    labour.PerformedOn,
                    labour.NormalTime,
                    labour.Overtime1,
                    labour.Overtime2,
                    labour.Overtime3,
                    labour.Id);
            }

            // Every save logs a new entry with a fresh SnapshotId, which ConfirmLabourItemUpload
            // uses to tell this save from others for the same record; WorkOrderId must have a
            // value.
            var entry = new WorkOrderChangeLogEntry
            {
                WorkOrderId = labour.WorkOrderId.Value,
                Change = ChangeType.SaveTaskLabour,
                ChangeDate = SystemTime.Now(),
                TaskId = labour.ParentId,
                TaskLabourId = labour.Id,
                SnapshotId = Guid.NewGuid()
            };
            _changeLogRepository.SaveWorkOrderChangeLogEntry(connection, entry, results);
        }

        /// <summary>
        /// Statements use positional ? parameters, bound in the order the callers pass their
        /// arguments.
        /// </summary>
        private static class SqlConstants
        {
            public const string SqlDeleteOfflineInsertedWorkTaskLabour = @"DELETE FROM WorkTaskLabour WHERE (UserProfileConnectionId = ?) AND (Id = ?) AND (ServerId IS NULL)";
            public const string SqlDeleteWorkTaskLabourOfflineState = @"DELETE FROM WorkTaskLabourOfflineState WHERE  (WorkTaskLabourId = ?)";
            public const string SqlInsertWorkTaskLabourOfflineState = @"INSERT INTO WorkTaskLabourOfflineState (WorkTaskLabourId,StaffMemberId,EstimatedDurationInMinutes, PerformedOn, NormalTime, Overtime1, Overtime2, Overtime3) VALUES (?,?,?,?,?,?,?,?)";
            public const string SqlUpdateWorkTaskLabourOfflineState = @"UPDATE WorkTaskLabourOfflineState SET StaffMemberId = ?, EstimatedDurationInMinutes = ?, PerformedOn = ?, NormalTime = ?, Overtime1 = ?, Overtime2 = ?, Overtime3 = ? WHERE (WorkTaskLabourId = ?)";
            public const string SqlWorkTaskLabourOfflineStateExists = @"SELECT EXISTS(SELECT 1 FROM WorkTaskLabourOfflineState WHERE (WorkTaskLabourId = ?))";
        }
    }
}
