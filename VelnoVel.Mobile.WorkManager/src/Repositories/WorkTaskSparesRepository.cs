using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Cache;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories.Builders;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    /// <summary>
    /// Implements the <see cref="IWorkTaskSparesRepository" />.
    /// </summary>
    public class WorkTaskSparesRepository : RepositoryBase, IWorkTaskSparesRepository
    {
        private readonly IOfflineCache _cache;
        private readonly IChangeLogRepository _changeLogRepository;
        private readonly IWorkOrderErrorsRepository _errorsRepository;
        private readonly WorkTaskSpareSqlBuilder _sqlBuilder = new WorkTaskSpareSqlBuilder();
        private readonly ReferenceModelSqlBuilder _referenceModelSqlBuilder = new ReferenceModelSqlBuilder();

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkTaskSparesRepository" /> class.
        /// </summary>
        public WorkTaskSparesRepository(IDbStore dbStore, IOfflineCache cache, IChangeLogRepository changeLogRepository, IWorkOrderErrorsRepository errorsRepository)
            : base(dbStore)
        {
            this._cache = cache;
            this._changeLogRepository = changeLogRepository;
            this._errorsRepository = errorsRepository;
        }

        /// <summary>
        /// Fetches a work task spare item by its unique identifier.
        /// </summary>
        /// <param name="connection">The active database connection.</param>
        /// <param name="id">The unique identifier of the spare item.</param>
        /// <param name="results">The notification object if anything goes wrong.</param>
        /// <returns>An instance of <see cref="WorkTaskSpare"/>.</returns>
        public WorkTaskSpare FetchWorkTaskSpareById(IDbConnection connection, int id, Notification results)
        {
            var selectStatement = this._sqlBuilder.CreateSelectStatementById(id);
            return connection.Query<WorkTaskSpare>(selectStatement.Statement, selectStatement.Parameters).FirstOrDefault();
        }

        /// <summary>
        ///     Fetches a work task spare item by its unique identifier.
        /// </summary>
        /// <param name="id">The unique identifier of the spare item.</param>
        /// <param name="results">The notification object if anything goes wrong.</param>
        /// <returns>The instance of <see cref="WorkTaskSpare" />.</returns>
        public async Task<WorkTaskSpare> FetchWorkTaskSpareByIdAsync(int id, Notification results)
        {
            const string REPO_NAME = "Work Task Spares Repository: Fetching Work Task Spare";
            return await RunRepositoryTaskAsync(
                (connection, notification) => this.FetchWorkTaskSpareById(connection, id, notification),
                results,REPO_NAME);
        }

        /// <summary>
        ///     Fetches all work task spare items for the given work items.
        /// </summary>
        /// <param name="ids">A list of the unique identifiers for the work task spare items.</param>
        /// <param name="results">The notification object if anything goes wrong.</param>
        /// <returns>An instance of <see cref="List{WorkTaskSpare}" />.</returns>
        public async Task<List<WorkTaskSpare>> FetchWorkTaskSparesByIdsAsync(List<int> ids, Notification results)
        {
            const string REPO_NAME = "Work Task Spares Repository: Fetching Work Task Spares";
            return await RunRepositoryTaskAsync(
                (connection, notification) =>
                {
                    var selectStatement = _sqlBuilder.CreateSelectStatementByIds(ids);
                    return connection.Query<WorkTaskSpare>(selectStatement.Statement, selectStatement.Parameters);
                },
                results, REPO_NAME);
        }

        /// <summary>
        ///     Fetches all work task spare items for the given parent work task.
        ///     Will attempt to fetch from in memory state first.
        /// </summary>
        /// <param name="parentId">The unique identifier of the parent work task spare items.</param>
        /// <param name="results">The notification object if anything goes wrong.</param>
        /// <returns>An instance of <see cref="List{WorkTaskSpare}" />.</returns>
        public async Task<List<WorkTaskSpare>> FetchWorkTaskSparesByParentIdAsync(int parentId, Notification results)
        {
            const string REPO_NAME = "Work Task Spares Repository: Fetching Work Task Spares";
            return await RunRepositoryTaskAsync(
                (connection, notification) =>
                {
                    // An empty cached list counts as a cache miss. A task with no spares therefore
                    // queries the database on every call, and an empty result is never cached.
                    var spares = this._cache.Spares.Read(SparesCacheKeyFactory.CreateTaskKey(parentId), new List<WorkTaskSpare>());

                    if (spares.Count == 0)
                    {
                        var selectStatement = this._sqlBuilder.CreateSelectStatementByWorkTaskId(parentId);
                        spares = connection.Query<WorkTaskSpare>(selectStatement.Statement, selectStatement.Parameters);
                        if (spares.Count > 0)
                        {
                            this._cache.Spares.AddOrUpdate(SparesCacheKeyFactory.CreateTaskKey(parentId), spares);
                        }
                    }

                    return spares;
                },
                results, REPO_NAME);
        }

        /// <summary>
        ///     Fetches all work task spare items for the given work order.
        ///     Will attempt to fetch from in memory state first.
        /// </summary>
        /// <param name="workOrderId">The unique identifier of the work order spare items.</param>
        /// <param name="results">The notification object if anything goes wrong.</param>
        /// <returns>An instance of <see cref="List{WorkTaskSpare}" />.</returns>
        public async Task<List<WorkTaskSpare>> FetchWorkTaskSparesByWorkOrderIdAsync(int workOrderId, Notification results)
        {
            const string REPO_NAME = "Work Task Spares Repository: Fetching Work Task Spares By Work Order";
            return await RunRepositoryTaskAsync(
                (connection, notification) =>
                {
                    // As with task keys, an empty list counts as a miss, and only non-empty
                    // results are cached under the work order key.
                    var spares = _cache.Spares.Read(SparesCacheKeyFactory.CreateWorkOrderKey(workOrderId), new List<WorkTaskSpare>());
                    if (spares.Count == 0)
                    {
                        var selectStatement = this._sqlBuilder.CreateSelectStatementByWorkOrderId(workOrderId);
                        spares = connection.Query<WorkTaskSpare>(selectStatement.Statement, selectStatement.Parameters);
                        if (spares.Count > 0)
                        {
                            this._cache.Spares.AddOrUpdate(SparesCacheKeyFactory.CreateWorkOrderKey(workOrderId), spares);
                        }
                    }

                    return spares;
                },
                results, REPO_NAME);
        }

        /// <summary>
        ///     Fetches all work task spare items for the given work order.
        /// </summary>
        /// <param name="connection">The active database connection.</param>
        /// <param name="workOrderId">The unique identifier of the work order spare items.</param>
        /// <param name="results">The notification object if anything goes wrong.</param>
        /// <returns>An instance of <see cref="List{WorkTaskSpare}" />.</returns>
        public List<WorkTaskSpare> FetchWorkTaskSparesByWorkOrderId(IDbConnection connection, int workOrderId, Notification results)
        {
            var selectStatement = this._sqlBuilder.CreateSelectStatementByWorkOrderId(workOrderId);
            return connection.Query<WorkTaskSpare>(selectStatement.Statement, selectStatement.Parameters);
        }

        /// <summary>
        ///     Saves the given work task spare item.
        /// </summary>
        /// <param name="workTaskSpare">The work task spare item to save.</param>
        /// <returns>The notification object if anything goes wrong.</returns>
        public async Task<Notification> SaveWorkTaskSpareOfflineChangeAsync(WorkTaskSpare workTaskSpare)
        {
            // A connection id of zero passes this check, and only negative values fail it.
            Check.ArgumentNotNull(workTaskSpare);
            Check.Assert(workTaskSpare.UserProfileConnectionId >= 0,
                () => "UserProfileConnectionId must have a value.");

            return await RunRepositoryTaskAsync(
                connection =>
                {
                    var result = new Notification();
                    var transactionPoint = connection.SaveTransactionPoint();

                    // Only a spare without a mobile Id gets its reference data merged and a base
                    // row inserted. An existing spare changes only its offline state row, so the
                    // base record keeps the last server values until the upload is confirmed.
                    if (!workTaskSpare.Id.HasValue)
                    {
                        // This must run before the insert. It fills WarehouseId, SupplierId and
                        // UnitId with local ids, and those ids are written into the new base row.
                        PrepareReferenceData(connection, workTaskSpare);
                        SaveWorkTaskSpareBaseRecord(connection, workTaskSpare, true);
                    }

                    // Each save appends a new change log entry with a fresh SnapshotId, even when
                    // the offline row already exists. Two saves therefore queue two entries, which
                    // is what the newer-change check on confirm relies on.
                    SaveWorkTaskSpareOfflineState(connection, workTaskSpare, result);

                    // The update event and the cache invalidation happen only on success. If the
                    // notification is invalid, the savepoint is never released.
                    if (result.IsValid())
                    {
                        connection.Release(transactionPoint);
                        this.RaiseWorkTaskSparesUpdatedEvent(new HashSet<int>{ workTaskSpare.WorkOrderId}, new HashSet<int?> { workTaskSpare.ParentId });
                    }

                    return result;
                }, "Work Task Spares Repository: Saving change to spare item by user");
        }

        /// <summary>
        /// Confirms that a spare save was successfully uploaded to the backend.
        /// </summary>
        /// <param name="connection">The active database connection.</param>
        /// <param name="entry">The <see cref="WorkOrderChangeLogEntry"/> that was uploaded.</param>
        /// <param name="uploadedSpareRecord">The <see cref="WorkTaskSpare"/> that was uploaded.</param>
        /// <returns>An instace of <see cref="Notification"/></returns>
        public Notification ConfirmSpareSaveUpload(IDbConnection connection, WorkOrderChangeLogEntry entry, WorkTaskSpare uploadedSpareRecord)
        {
            var result = new Notification();
            // entry.TaskSpareId must have a value, and the spare must still exist. The code below
            // reads workTaskSpare.Id and UserProfileConnectionId without a null check.
            var workTaskSpare = this.FetchWorkTaskSpareById(connection, entry.TaskSpareId.Value, result);
            var allChanges = this._changeLogRepository.FetchWorkOrderChangeLog(connection, entry.WorkOrderId);
            // The savepoint is taken after the reads, so it covers only the writes below. It is
            // released only when the notification stays valid.
            var transactionPoint = connection.SaveTransactionPoint();
            // A change for this spare counts as newer when it is a SaveTaskSpare entry with a
            // different SnapshotId. While one is still queued, the offline state must survive, so
            // the base record is not overwritten and the offline row is not dropped.
            var isNewerChangeForThisSpare = allChanges.Count(x => x.SnapshotId != entry.SnapshotId && x.TaskSpareId == workTaskSpare.Id && x.Change == ChangeType.SaveTaskSpare) > 0;

            // The base record is updated and the offline state is cleared only when the confirmed
            // entry is the last pending save for this spare. Upload errors are cleared in every
            // case.
            if (entry.Change == ChangeType.SaveTaskSpare && !isNewerChangeForThisSpare)
            {
                // A ServerId the spare already holds is kept. The uploaded record's ServerId is
                // copied only onto a spare that has none, which is the case for a spare created on
                // the device.
                if (!workTaskSpare.ServerId.HasValue)
                {
                    workTaskSpare.ServerId = uploadedSpareRecord.ServerId;
                }

                this.SaveWorkTaskSpareBaseRecord(connection, workTaskSpare, false);
                connection.Execute("DELETE FROM WorkTaskSparesOfflineState WHERE (WorkTaskSpareId = ?)", new object[] { workTaskSpare.Id });
            }

            result.AddRange(this._errorsRepository.DeleteErrors(connection, ErrorPathBuilder.ForTaskSpare(workTaskSpare.UserProfileConnectionId, workTaskSpare.WorkOrderId, workTaskSpare.Id.Value), ErrorType.Upload));

            if (result.IsValid())
            {
                connection.Release(transactionPoint);
            }

            return result;
        }

        /// <summary>
        /// Confirms that a spare delete was successfully uploaded to the backend.
        /// </summary>
        /// <param name="connection">The active database connection.</param>
        /// <param name="entry">The <see cref="WorkOrderChangeLogEntry"/> that was uploaded.</param>
        /// <param name="uploadedSpareRecord">The <see cref="WorkTaskSpare"/> that was uploaded.</param>
        /// <returns>An instace of <see cref="Notification"/></returns>
        public Notification ConfirmSpareDeleteUpload(IDbConnection connection, WorkOrderChangeLogEntry entry, WorkTaskSpare uploadedSpareRecord)
        {
            var transactionPoint = connection.SaveTransactionPoint();
            var result = new Notification();
            // The spare is looked up by the uploaded record's Id and not by entry.TaskSpareId. The
            // spare is null when the entry carries no TaskSpareId.
            var workTaskSpare = entry.TaskSpareId.HasValue ? this.FetchWorkTaskSpareById(connection, uploadedSpareRecord.Id.Value, result) : null;
            var allChanges = this._changeLogRepository.FetchWorkOrderChangeLog(connection, entry.WorkOrderId).Where(x => x.SnapshotId != entry.SnapshotId).ToList();

            // The spare is removed from the store only if no other DeleteTaskSpare entry for the
            // same spare remains in the change log. This keeps the local row while a repeated
            // delete is still waiting to upload.
            if (entry.Change == ChangeType.DeleteTaskSpare && allChanges.Count(x => x.Change == ChangeType.DeleteTaskSpare && x.TaskSpareId.Value == entry.TaskSpareId.Value) == 0)
            {
                this.DeleteSpareFromStore(connection, workTaskSpare);
            }

            // Errors can be cleared only when a spare was found, because the error path is built
            // from the spare's own connection, work order and Id.
            if (result.IsValid() && workTaskSpare != null)
            {
                result.AddRange(this._errorsRepository.DeleteErrors(connection, ErrorPathBuilder.ForTaskSpare(workTaskSpare.UserProfileConnectionId, workTaskSpare.WorkOrderId, workTaskSpare.Id.Value), ErrorType.Upload));
            }

            if (result.IsValid())
            {
                connection.Release(transactionPoint);
            }

            return result;
        }

        /// <summary>
        ///     Deletes the given work task spare item.
        /// </summary>
        /// <param name="workTaskSpare">The work task spare item to delete.</param>
        /// <returns>The notification object if anything goes wrong.</returns>
        public async Task<Notification> DeleteWorkTaskSpareAsync(WorkTaskSpare workTaskSpare)
        {
            Check.ArgumentNotNull(workTaskSpare);
            Check.Assert(workTaskSpare.UserProfileConnectionId >= 0,
                () => "UserProfileConnectionId must have a value.");

            var notification = new Notification();

            return await RunRepositoryTaskAsync(
                (connection, notificationResult) => DeleteWorkTaskSpare(connection, workTaskSpare, notificationResult),
                notification,
                "Work Task Spares Repository: Deleting spare item");
        }

        /// <summary>
        ///     Undos the work task spare item change.
        /// </summary>
        /// <param name="userProfileConnectionId">The user profile connection unique identifier.</param>
        /// <param name="changeLogEntry">The work order change log entry for the task spare.</param>
        /// <returns>The notification object if anything goes wrong.</returns>
        public async Task<Notification> UndoOfflineWorkTaskSparesChangesAsync(int userProfileConnectionId, WorkOrderChangeLogEntry changeLogEntry)
        {
            const string REPO_NAME = "Work Order Task Spares Repository:  Undo offline work order task spare changes";
            return await RunRepositoryTaskAsync(connection =>
            {
                var transactionPoint = connection.SaveTransactionPoint();

                // The undo deletes the log entry, the offline quantities and upload errors. It
                // deletes the base row only when ServerId is null, meaning the spare was never
                // uploaded, so a server-known spare falls back to its stored base values.
                this._changeLogRepository.DeleteWorkOrderChangeLogEntry(connection, changeLogEntry);
                connection.Execute("DELETE FROM WorkTaskSparesOfflineState WHERE (WorkTaskSpareId = ?)", new object[] { changeLogEntry.TaskSpareId });
                connection.Execute("DELETE FROM WorkTaskSpares WHERE (Id = ?) AND (ServerId IS NULL)", new object[] { changeLogEntry.TaskSpareId });
                this._errorsRepository.DeleteErrors(connection, ErrorPathBuilder.ForTaskSpare(userProfileConnectionId, changeLogEntry.WorkOrderId, changeLogEntry.TaskSpareId.Value), ErrorType.Upload);

                // A spare still found after the deletes means only the offline edits were undone,
                // so an update is raised. A missing spare means it was created offline and is now
                // gone, so a delete is raised.
                var spare = this.FetchWorkTaskSpareById(connection, changeLogEntry.TaskSpareId.Value, new Notification());
                if (spare != null)
                {
                    this.RaiseWorkTaskSparesUpdatedEvent(new HashSet<int> { spare.WorkOrderId }, new HashSet<int?> { spare.ParentId });
                }
                else
                {
                    this.RaiseWorkTaskSparesDeletedEvent(new HashSet<int> { changeLogEntry.WorkOrderId }, new HashSet<int?> { changeLogEntry.TaskId });
                }

                connection.Release(transactionPoint);
            }, REPO_NAME);
        }

        private Notification DeleteWorkTaskSpare(IDbConnection connection, WorkTaskSpare workTaskSpare, Notification notification)
        {
            // A spare known to the server needs a DeleteTaskSpare entry so the delete is uploaded.
            // Its local rows stay until ConfirmSpareDeleteUpload removes them.
            if (workTaskSpare.ServerId.HasValue)
            {
                var changeLogEntry = new WorkOrderChangeLogEntry
                {
                    WorkOrderId = workTaskSpare.WorkOrderId,
                    Change = ChangeType.DeleteTaskSpare,
                    ChangeDate = SystemTime.Now(),
                    TaskId = workTaskSpare.ParentId,
                    TaskSpareId = workTaskSpare.Id,
                    SnapshotId = Guid.NewGuid()
                };

                this._changeLogRepository.SaveWorkOrderChangeLogEntry(connection, changeLogEntry, notification);
            }
            else
            {
                // A spare never uploaded exists only on the device. Its pending SaveTaskSpare
                // entry is dropped and the rows are deleted at once, so nothing is sent. When
                // several save entries exist, all of them are removed here.
                var changeLogEntries = this._changeLogRepository.FetchWorkOrderChangeLog(connection, workTaskSpare.WorkOrderId).Where(x => x.TaskSpareId == workTaskSpare.Id && x.Change == ChangeType.SaveTaskSpare).ToList();
                foreach (var changeLogEntry in changeLogEntries)
                {
                    this._changeLogRepository.DeleteWorkOrderChangeLogEntry(connection, changeLogEntry);
                }
                this.DeleteSpareFromStore(connection, workTaskSpare);
            }

            this.RaiseWorkTaskSparesDeletedEvent(new HashSet<int> { workTaskSpare.WorkOrderId }, new HashSet<int?> { workTaskSpare.ParentId });

            return notification;
        }

        private void PrepareReferenceData(IDbConnection connection, WorkTaskSpare workTaskSpare)
        {
            // A reference id is set only when the matching server id is present. Otherwise it is
            // cleared to null.
            workTaskSpare.WarehouseId = workTaskSpare.WarehouseServerId.HasValue ? this.MergeReferenceData<Warehouse>(connection, workTaskSpare) : null;
            workTaskSpare.SupplierId = workTaskSpare.SupplierServerId.HasValue ? this.MergeReferenceData<Supplier>(connection, workTaskSpare) : null;
            workTaskSpare.UnitId = workTaskSpare.UnitServerId.HasValue ? this.MergeReferenceData<UnitOfMeasurement>(connection, workTaskSpare) : null;
        }

        /// <summary>
        /// This returns the local id of the reference row for the spare's server id. A missing row
        /// is inserted first, so repeated saves reuse one row per server id and connection.
        /// </summary>
        private int MergeReferenceData<T>(IDbConnection connection, WorkTaskSpare workTaskSpare) where T : class, IReferenceModel, new()
        {
            var tableName = ReferenceModelMap.GetDatabaseTableName<T>();
            var referenceModel = workTaskSpare.AsReferenceModel<WorkTaskSpare, T>();

            // UserProfileConnectionId.Value requires the reference model to carry a connection id.
            var index = this.FetchMobileIdForServerId(connection, referenceModel.UserProfileConnectionId.Value, tableName, referenceModel.ServerId);
            if (!index.HasValue)
            {
                var referenceInsertStatement = this._referenceModelSqlBuilder.CreateReferenceDataInsertStatement(referenceModel);
                connection.Execute(referenceInsertStatement.Statement, referenceInsertStatement.Parameters);
                // The new row's key is read right after the insert on the same connection, so the
                // insert and this read must stay next to each other.
                return connection.GetAutoIncrementPrimaryKey(tableName);
            }

            return index.Value;
        }

        /// <summary>
        /// When newRecord is false, the base row is updated by its mobile Id, so workTaskSpare.Id
        /// must already be set.
        /// </summary>
        private void SaveWorkTaskSpareBaseRecord(IDbConnection connection, WorkTaskSpare workTaskSpare, bool newRecord)
        {
            if (newRecord)
            {
                var blobInsertStatement = this._sqlBuilder.CreateInsertStatement(workTaskSpare);
                connection.Execute(blobInsertStatement.Statement, blobInsertStatement.Parameters);
                // The generated key is written back onto the spare. SaveWorkTaskSpareOfflineState
                // and the change log entry then key on this Id.
                workTaskSpare.Id = connection.GetAutoIncrementPrimaryKey("WorkTaskSpares");
            }
            else
            {
                var blobUpdateStatement = this._sqlBuilder.CreateUpdateStatementByMobileId(workTaskSpare);
                connection.Execute(blobUpdateStatement.Statement, blobUpdateStatement.Parameters);
            }
        }

        /// <summary>
        /// There is at most one offline row per spare, and it holds the latest edited quantities
        /// and price. The existence check picks between an insert and an update.
        /// </summary>
        private void SaveWorkTaskSpareOfflineState(IDbConnection connection, WorkTaskSpare workTaskSpare, Notification results)
        {
            var exists = connection.ExecuteScalar<bool>("SELECT EXISTS(SELECT 1 FROM WorkTaskSparesOfflineState WHERE (WorkTaskSpareId = ?))",
                new object[] { workTaskSpare.Id });

            if (!exists)
            {
                connection.Execute("INSERT INTO WorkTaskSparesOfflineState (WorkTaskSpareId, QuantityRequired, QuantityUsed, QuantityApproved, UnitPrice) VALUES (?,?,?,?,?)",
                    new object[] { workTaskSpare.Id, workTaskSpare.QuantityRequired, workTaskSpare.QuantityUsed, workTaskSpare.QuantityApproved, workTaskSpare.UnitPrice });
            }
            else
            {
                connection.Execute("UPDATE WorkTaskSparesOfflineState SET QuantityRequired = ?, QuantityUsed = ?, QuantityApproved = ?, UnitPrice = ? WHERE (WorkTaskSpareId = ?)",
                    new object[] { workTaskSpare.QuantityRequired, workTaskSpare.QuantityUsed, workTaskSpare.QuantityApproved, workTaskSpare.UnitPrice, workTaskSpare.Id });
            }

            var changeLogEntry = new WorkOrderChangeLogEntry
            {
                WorkOrderId = workTaskSpare.WorkOrderId,
                Change = ChangeType.SaveTaskSpare,
                ChangeDate = SystemTime.Now(),
                TaskId = workTaskSpare.ParentId,
                TaskSpareId = workTaskSpare.Id,
                SnapshotId = Guid.NewGuid()
            };

            this._changeLogRepository.SaveWorkOrderChangeLogEntry(connection, changeLogEntry, results);
        }

        private void RaiseWorkTaskSparesUpdatedEvent(HashSet<int> workOrderIds, HashSet<int?> workTaskIds)
        {
            this.InvalidateCacheAfterSpareSaved(workOrderIds, workTaskIds);
            // The cache is invalidated before publishing, so subscribers that reload on the event
            // read fresh data.
            Messenger.Publish(new WorkTaskSparesUpdatedEvent(this, new WorkOrderChildrenChangedEventArgs(workOrderIds.ToList(), false)));
        }

        private void RaiseWorkTaskSparesDeletedEvent(HashSet<int> workOrderIds, HashSet<int?> workTaskIds)
        {
            this.InvalidateCacheAfterSpareSaved(workOrderIds, workTaskIds);
            Messenger.Publish(new WorkTaskSparesDeletedEvent(this, new WorkOrderChildrenChangedEventArgs(workOrderIds.ToList(), false)));
        }

        /// <summary>
        /// Cached work orders, work tasks and spares for each work order are dropped, along with
        /// task-level spare lists. This lets the next fetch reload from the database. Null task ids
        /// are skipped.
        /// </summary>
        private void InvalidateCacheAfterSpareSaved(HashSet<int> workorderIds, HashSet<int?> workTaskIds)
        {
            foreach (var workorderId in workorderIds)
            {
                this._cache.WorkOrders.Remove(this._cache.WorkOrders.ResolveKey(workorderId));
                this._cache.WorkTasks.Remove(this._cache.WorkTasks.ResolveKey(workorderId));
                this._cache.Spares.Remove(SparesCacheKeyFactory.CreateWorkOrderKey(workorderId));
            }

            foreach (var workTaskId in workTaskIds)
            {
                if (workTaskId.HasValue)
                {
                    this._cache.Spares.Remove(SparesCacheKeyFactory.CreateTaskKey(workTaskId.Value));
                }
            }
        }

        /// <summary>
        /// The offline row is deleted before the base row. Both are keyed by the spare's mobile Id.
        /// </summary>
        private void DeleteSpareFromStore(IDbConnection connection, WorkTaskSpare spare)
        {
            connection.Execute("DELETE FROM WorkTaskSparesOfflineState WHERE (WorkTaskSpareId = ?)", new object[] { spare.Id });
            connection.Execute("DELETE FROM WorkTaskSpares WHERE (Id = ?)", new object[] { spare.Id });
        }

        private static class SqlConstants
        {
            public const string SqlInsertWorkTaskSpareOfflineState = "INSERT INTO WorkTaskSparesOfflineState (WorkTaskSpareId, QuantityRequired, QuantityUsed, QuantityApproved, UnitPrice) VALUES (?,?,?,?,?)";
            public const string SqlUpdateWorkTaskSpareOfflineState = "UPDATE WorkTaskSparesOfflineState SET QuantityRequired = ?, QuantityUsed = ?, QuantityApproved = ?, UnitPrice = ? WHERE (WorkTaskSpareId = ?)";
            public const string SqlWorkTaskSpareOfflineStateExists = "SELECT EXISTS(SELECT 1 FROM WorkTaskSparesOfflineState WHERE (WorkTaskSpareId = ?))";
            public const string SqlDeleteFromWorkTaskSparesOfflineStateById = "DELETE FROM WorkTaskSparesOfflineState WHERE (WorkTaskSpareId = ?)";
            public const string SqlDeleteFromWorkTaskSparesById = "DELETE FROM WorkTaskSpares WHERE (Id = ?)";
            public const string SqlDeleteOfflineInsertedWorkTaskSpare = "DELETE FROM WorkTaskSpares WHERE (Id = ?) AND (ServerId IS NULL)";
        }
    }
}
