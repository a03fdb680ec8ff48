/*
 * Applies spare data downloaded from the server to the local database. One path removes spares the
 * server has deleted and the other inserts or updates downloaded spares. Both run their writes
 * inside RunRepositoryTaskAsync between a saved transaction point and its release. Afterwards they
 * evict cached work orders, tasks and spare lists keyed by the affected mobile ids, and publish a
 * children-changed event marked as coming from the server. Server ids are turned into mobile ids
 * by queries that take a comma-joined id list.
 */
using VelnoVel.Core;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Cache;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories.Builders;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public class SyncSpareDownloadsRepository : SyncDownloadsRepositoryBase, ISyncSpareDownloadsRepository
    {
        private readonly IOfflineCache _cache;
        /// <summary>
        /// Asked for a conflict result for every spare found in the delete path; its notifications
        /// are merged into the returned result.
        /// </summary>
        private readonly ISyncRecordConflictHandlerForWorkTaskSpare _conflictHandler;

        /// <summary>
        /// Produces the insert and update statements (text plus parameters) that the save path
        /// executes.
        /// </summary>
        private readonly WorkTaskSpareSqlBuilder _sqlBuilder = new WorkTaskSpareSqlBuilder();
        private readonly ReferenceModelSqlBuilder _referenceModelSqlBuilder = new ReferenceModelSqlBuilder();

        public SyncSpareDownloadsRepository(
            IDbStore dbStore,
            IOfflineCache cache,
            ISyncRecordConflictHandlerForWorkTaskSpare conflictHandler) : base(dbStore)
        {
            Check.ArgumentNotNull(cache);

            _cache = cache;            
            _conflictHandler = conflictHandler;
        }

        public async Task<Notification> RemoveServerDeletedSparesAsync(int userProfileConnectionId, IEnumerable<long> serverIds)
        {
            // An empty id sequence joins to an empty string, so the method returns early without
            // querying, evicting cache entries or publishing an event.
            var serverIdsFilter = string.Join(",", serverIds);
            if (string.IsNullOrEmpty(serverIdsFilter))
            {
                return Notification.Success();
            }

            // Filled inside the repository task and read after the await to publish the event; it
            // stays empty if the lambda never reaches the assignment.
            var updatedWorkOrderIds = new List<int>();
            var results = await RunRepositoryTaskAsync(connection =>
            {
                var result = new Notification();

                // Keyed by server spare id and limited to this connection; server ids with no
                // local row are simply absent. Example: ids {101, 102} become the filter
                // "101,102".
                var deleteData = FetchMobileIdsForServerIds(connection, userProfileConnectionId, serverIdsFilter);

                updatedWorkOrderIds = deleteData.Select(x => x.Value.MobileWorkOrderId).Distinct().ToList();

                var transactionPoint = connection.SaveTransactionPoint();

                // Clean up records that don't have Offline Changes
                DeleteRecords(connection, "WorkTaskSpares", deleteData.Where(x => x.Value.HasOfflineChanges == false).Select(x => x.Value.MobileSpareId));
                // Receives every fetched spare, including those just deleted, and passes each
                // one's HasOfflineChanges flag to the conflict handler.
                HandleDeletesWithOfflineChanges(connection, userProfileConnectionId, deleteData, result);

                connection.Release(transactionPoint);

                // Cache eviction happens after the transaction point is released, so cached data
                // is dropped only once the deletes have been written.
                foreach (var workOrderId in deleteData.Select(x => x.Value.MobileWorkOrderId).Distinct())
                {
                    _cache.WorkOrders.Remove(_cache.WorkOrders.ResolveKey(workOrderId));
                    _cache.WorkTasks.Remove(_cache.WorkTasks.ResolveKey(workOrderId));
                    _cache.Spares.Remove(SparesCacheKeyFactory.CreateWorkOrderKey(workOrderId));
                }

                // Task ids are not de-duplicated, so a task with several deleted spares is evicted
                // once per spare.
                foreach (var taskId in deleteData.Select(x => x.Value.MobileTaskId))
                {
                    _cache.Spares.Remove(SparesCacheKeyFactory.CreateWorkOrderKey(taskId));
                    _cache.Spares.Remove(SparesCacheKeyFactory.CreateTaskKey(taskId));
                }

                Logger.Debug("Sync Spare Downloads Repository: Delete Spares - Success");

                return result;

            }, "Sync Spare Downloads Repository: Removing server deleted spares");

            // Published after the repository task whatever the notification holds, including
            // conflicts reported by the handler.
            Messenger.Publish(
                new WorkTaskSparesDeletedEvent(
                    this,
                    new WorkOrderChildrenChangedEventArgs(updatedWorkOrderIds, updateFromServer: true)));

            return results;
        }

        public async Task<Notification> SaveDownloadedSparesAsync(
            int userProfileConnectionId,
            List<WorkTaskSpare> downloadedSpares,
            Dictionary<long, ServerTaskDetailData> serverIdsByServerSpareId)
        {
            Check.ArgumentNotNull(downloadedSpares);
            // An empty list returns a fresh Notification without touching the database or
            // publishing an event.
            if (downloadedSpares.Count <= 0)
            {
                return new Notification();
            }

            return await RunRepositoryTaskAsync(connection =>
            {
                // Create SQL statements
                var createdSpares = new List<WorkTaskSpare>();
                var updatedSpares = new List<WorkTaskSpare>();

                var serverIdFilter = string.Join(",", downloadedSpares.Select(x => x.ServerId));
                var existingMobileIds = FetchMobileIdsForServerIds(connection, userProfileConnectionId, "WorkTaskSpares", serverIdFilter);
                // Mobile task and work order ids, keyed by the server task id taken from
                // serverIdsByServerSpareId.
                var parentMobileIds = FetchMobileParentIds(connection, userProfileConnectionId, serverIdsByServerSpareId);

                foreach (var download in downloadedSpares)
                {
                    // May insert warehouse, supplier or unit rows; this runs before the
                    // transaction point is saved.
                    PrepareReferenceData(connection, download);

                    // Dictionary indexers throw if a spare's server id is missing from the map or
                    // its task has no local parent ids.
                    var taskData = serverIdsByServerSpareId[download.ServerId.Value];
                    var parentIds = parentMobileIds[taskData.TaskId];
                    download.ParentId = parentIds.MobileTaskId;
                    download.WorkOrderId = parentIds.MobileWorkOrderId;

                    // Example: server id 500 already stored as mobile id 12 sets Id to 12, and the
                    // spare is updated by that mobile id rather than inserted.
                    if (existingMobileIds.TryGetValue(download.ServerId.Value, out var mobileSpareId))
                    {
                        // Record exists in DB with matching server id
                        updatedSpares.Add(download);
                        download.Id = mobileSpareId;
                        continue;
                    }

                    createdSpares.Add(download);
                }

                var insertStatements = _sqlBuilder.CreateInsertStatements(createdSpares);

                // For updated spares ParentId is looked up again from WorkTasks by ParentServerId,
                // replacing the value set from parentMobileIds.
                var workTaskServerIdFilter = string.Join(",", updatedSpares.Select(x => x.ParentServerId));
                var existingWorkTaskIds = FetchMobileIdsForServerIds(connection, userProfileConnectionId, "WorkTasks", workTaskServerIdFilter);

                foreach (var spare in updatedSpares)
                {
                    spare.ParentId = existingWorkTaskIds[spare.ParentServerId.Value];
                }

                var updateStatements = _sqlBuilder.CreateUpdateStatementsByMobileId(updatedSpares);

                // Inserts, updates and clearing download errors all fall between the saved
                // transaction point and its release.
                var transactionPoint = connection.SaveTransactionPoint();
                foreach (var sb in insertStatements)
                {
                    connection.Execute(sb.Statement, sb.Parameters);
                }

                foreach (var sb in updateStatements)
                {
                    connection.Execute(sb.Statement, sb.Parameters);
                }

                // Removes recorded download errors whose WorkTaskSpareId matches an updated spare.
                ClearTaskDetailDownloadErrors(connection, updatedSpares.Select(x => x.Id.Value), nameof(WorkOrderError.WorkTaskSpareId));

                connection.Release(transactionPoint);

                // Reconcile new server ids with their mobile ids
                serverIdFilter = string.Join(",", createdSpares.Select(x => x.ServerId));
                // The inserts return no ids, so new mobile ids are read back by server id once the
                // writes are released.
                var newMobileIds = FetchMobileIdsForServerIds(connection, userProfileConnectionId, "WorkTaskSpares", serverIdFilter);
                foreach (var createdSpare in createdSpares)
                {
                    createdSpare.Id = newMobileIds[createdSpare.ServerId.Value];
                }

                // Evicts the parent work order, its tasks, its spare list and the task's spare
                // list for every downloaded spare.
                foreach (var spare in downloadedSpares)
                {
                    var taskData = serverIdsByServerSpareId[spare.ServerId.Value];
                    var parentIds = parentMobileIds[taskData.TaskId];

                    _cache.WorkOrders.Remove(_cache.WorkOrders.ResolveKey(parentIds.MobileWorkOrderId));
                    _cache.WorkTasks.Remove(_cache.WorkTasks.ResolveKey(parentIds.MobileWorkOrderId));
                    _cache.Spares.Remove(SparesCacheKeyFactory.CreateWorkOrderKey(parentIds.MobileWorkOrderId));
                    _cache.Spares.Remove(SparesCacheKeyFactory.CreateTaskKey(parentIds.MobileTaskId));
                }

                // Unlike the delete path, this event is published inside the repository task and
                // lists every parent work order found.
                var workOrderIds = parentMobileIds.Values.Select(x => x.MobileWorkOrderId).Distinct().ToList();
                Messenger.Publish(
                    new WorkTaskSparesUpdatedEvent(
                        this,
                        new WorkOrderChildrenChangedEventArgs(workOrderIds, updateFromServer: true)));

                return Notification.Success();

            }, "Sync Spare Downloads Repository: Bulk saving downloaded spares");
        }

        /// <summary>
        /// Builds a work-order conflict context for each fetched spare and adds the handler's
        /// notifications to the shared result.
        /// </summary>
        private void HandleDeletesWithOfflineChanges(IDbConnection connection, int userProfileConnectionId, Dictionary<long, SpareParentIds> deleteData, Notification results)
        {
            foreach (var item in deleteData)
            {
                var conflictContext = WorkOrderConflictContext.CreateForWorkTaskSpare(
                    userProfileConnectionId,
                    item.Value.MobileWorkOrderId,
                    item.Value.MobileSpareId,
                    item.Value.HasOfflineChanges,
                    item.Value.ServerSpareId);

                results.AddRange(_conflictHandler.ForDelete(connection, conflictContext));
            }
        }

        /// <summary>
        /// A null server id clears the local reference id; otherwise the reference row is found or
        /// created and its mobile id stored.
        /// </summary>
        private void PrepareReferenceData(IDbConnection connection, WorkTaskSpare workTaskSpare)
        {
            workTaskSpare.WarehouseId = workTaskSpare.WarehouseServerId == null ? null : MergeReferenceData<Warehouse>(connection, workTaskSpare);
            workTaskSpare.SupplierId = workTaskSpare.SupplierServerId == null ? null : MergeReferenceData<Supplier>(connection, workTaskSpare);
            workTaskSpare.UnitId = workTaskSpare.UnitServerId == null ? null : MergeReferenceData<UnitOfMeasurement>(connection, workTaskSpare);
        }

        /// <summary>
        /// Looks up T's table by the reference's server id. When no row exists, it inserts one and
        /// returns the table's newest auto-increment key.
        /// </summary>
        private int? MergeReferenceData<T>(IDbConnection connection, WorkTaskSpare workTaskSpare) where T : class, IReferenceModel, new()
        {
            var tableName = ReferenceModelMap.GetDatabaseTableName<T>();
            var reference = workTaskSpare.AsReferenceModel<WorkTaskSpare, T>();
            var mobileId = FetchMobileIdForServerId(connection, reference.UserProfileConnectionId.Value, tableName, reference.ServerId);
            if (mobileId == null)
            {
                var maybeCreateWarehouse = _referenceModelSqlBuilder.CreateReferenceDataInsertStatement(reference);
                connection.Execute(maybeCreateWarehouse.Statement, maybeCreateWarehouse.Parameters);

                return connection.GetAutoIncrementPrimaryKey(tableName);
            }

            return mobileId.Value;
        }

        /// <summary>
        /// Unlike the base overload, this query joins WorkTasks to return parent ids and whether a
        /// WorkOrderChangeLog row exists for the spare.
        /// </summary>
        private Dictionary<long, SpareParentIds> FetchMobileIdsForServerIds(IDbConnection connection, int userProfileConnectionId, string serverIdsFilter)
        {
            if (string.IsNullOrEmpty(serverIdsFilter))
            {
                return new Dictionary<long, SpareParentIds>();
            }

            const string Sql = @"
SELECT 
    s.Id MobileSpareId, 
    s.ServerId ServerSpareId, 
    t.Id MobileTaskId, 
    t.ParentId MobileWorkOrderId,
    CASE WHEN EXISTS (SELECT 1 FROM WorkOrderChangeLog cl WHERE cl.TaskSpareId = s.Id) THEN 1 ELSE 0 END AS HasOfflineChanges
FROM 
    WorkTaskSpares s
    JOIN WorkTasks t ON t.Id = s.ParentId
WHERE 
    (s.UserProfileConnectionId = ?) AND (s.ServerId IN (";

            // The filter is appended to the SQL text as a raw comma list; only the connection id
            // is a bound parameter.
            var query = connection.Query<SpareParentIds>(Sql + serverIdsFilter + "))", userProfileConnectionId);
            // ToDictionary throws if two rows share a ServerSpareId.
            return query.ToDictionary(x => x.ServerSpareId, x => x);
        }

        /// <summary>
        /// Row shape for the delete query; HasOfflineChanges is read from the CASE expression's 1
        /// or 0.
        /// </summary>
        private class SpareParentIds
        {
            public int MobileSpareId { get; set; }
            public int MobileTaskId { get; set; }
            public int MobileWorkOrderId { get; set; }
            public long ServerSpareId { get; set; }
            public bool HasOfflineChanges { get; set; }
        }
    }
}
