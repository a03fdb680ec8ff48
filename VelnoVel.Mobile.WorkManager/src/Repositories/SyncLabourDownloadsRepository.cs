/*
 * Applies downloaded labour records to the local store. It maps server ids to local ids, inserts
 * and updates labour rows through a SQL builder, and removes labour the server has deleted.
 * Removal first reads each labour row's local id, work order and whether the change log holds
 * edits for it. It deletes the rows without such edits, then passes every looked-up row to a
 * conflict handler and gathers the handler's results into one Notification. Insert, update and id
 * lookups use a caller-supplied connection, while removal gets its connection through
 * RunRepositoryTaskAsync.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories.Builders;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public class SyncLabourDownloadsRepository : SyncDownloadsRepositoryBase, ISyncLabourDownloadsRepository
    {
        /// <summary>
        /// One builder instance is shared by every insert and update call on this repository.
        /// </summary>
        private readonly WorkTaskLabourSqlBuilder _sqlBuilder = new WorkTaskLabourSqlBuilder();
        private readonly ISyncRecordConflictHandlerForWorkTaskLabour _conflictHandler;

        public SyncLabourDownloadsRepository(IDbStore dbStore, ISyncRecordConflictHandlerForWorkTaskLabour conflictHandler)
            : base(dbStore)
        {
            _conflictHandler = conflictHandler;
        }

        /// <summary>
        /// The base lookup receives the labour table name and the server ids joined as a
        /// comma-separated list.
        /// </summary>
        public Dictionary<long, int> FetchExistingLabourIds(IDbConnection connection, int userProfileConnectionId, List<long> serverIds)
        {
            return FetchMobileIdsForServerIds(connection, userProfileConnectionId, "WorkTaskLabour", string.Join(",", serverIds));
        }

        public Dictionary<long, MobileParentIds> FetchTaskIds(IDbConnection connection, int userProfileConnectionId, List<long> serverTaskIds)
        {
            var serverIdFilter = string.Join(",", serverTaskIds);
            // An empty id list joins to an empty string, so the method returns an empty map
            // without running the query.
            if (string.IsNullOrEmpty(serverIdFilter)) {
                return new Dictionary<long, MobileParentIds>();
            }
            // The ids are formatted straight into the SQL text; being longs, they contribute only
            // digits, minus signs and commas.
            const string sql = @"
SELECT ServerId ServerTaskId, Id MobileTaskId, ParentId MobileWorkOrderId 
FROM WorkTasks 
WHERE UserProfileConnectionId = {0} AND ServerId IN ({1})";
            // ToDictionary throws if two local tasks of the profile share a server id.
            return connection
                .Query<MobileParentIds>(string.Format(sql, userProfileConnectionId, serverIdFilter))
                .Select(x => new KeyValuePair<long, MobileParentIds>(x.ServerTaskId, x))
                .ToDictionary(x => x.Key, x => x.Value);
        }

        public void InsertDownloadedLabour(IDbConnection connection, List<WorkTaskLabour> downloadedLabour)
        {
            // An empty list returns before the builder is asked for statements.
            if (downloadedLabour.Count <= 0) {
                return;
            }
            // The builder may return several statements, which run one at a time in the order
            // given.
            foreach (var result in _sqlBuilder.CreateInsertStatements(downloadedLabour)) {
                connection.Execute(result.Statement, result.Parameters);
            }
        }

        public async Task<Notification> RemoveServerDeletedLabourAsync(int userProfileConnectionId, IEnumerable<long> serverIds)
        {
            var serverIdsFilter = string.Join(",", serverIds);
            // With no ids, success is returned without opening a connection.
            if (string.IsNullOrEmpty(serverIdsFilter)) {
                return Notification.Success();
            }
            return await RunRepositoryTaskAsync(connection => {
                var results = new Notification();
                // The delete data is read before the transaction point, so both the delete and the
                // conflict handling work from the same snapshot.
                var deleteData = FetchLabourDeleteData(connection, userProfileConnectionId, serverIdsFilter);
                // The transaction point spans both the plain deletes and the conflict handling and
                // is released only after both have run.
                var transactionPoint = connection.SaveTransactionPoint();
                // Delete labour without offline changes.
                DeleteRecords(
                    connection, 
                    "WorkTaskLabour", 
                    deleteData.Where(x => x.Value.HasOfflineChanges == false).Select(x => x.Value.MobileId)
                );
                // Handle deleted labour with offline changes.
                HandleDeletesWithOfflineChanges(connection, userProfileConnectionId, deleteData, results);
                connection.Release(transactionPoint);
                // The results carry whatever notifications the conflict handler added; the plain
                // deletes add none.
                return results;
            }, "Sync Labour Downloads Repository: Removing server deleted labour");
        }

        public void UpdateDownloadedLabour(IDbConnection connection, int userProfileConnectionId, List<WorkTaskLabour> downloadedLabour)
        {
            // Server task ids are resolved in one query rather than per record.
            var mobileIdsForServerTaskIds = FetchMobileIdsForServerIds(
                connection, 
                userProfileConnectionId, 
                "WorkTasks", 
                string.Join(",", downloadedLabour.Select(x => x.ParentServerId))
            );
            foreach (var record in downloadedLabour) {
                // A null ParentServerId makes .Value throw, and a task with no local row makes the
                // indexer throw KeyNotFoundException. For example, ParentServerId 42 whose local
                // task id is 7 sets ParentId to 7.
                record.ParentId = mobileIdsForServerTaskIds[record.ParentServerId.Value];
            }
            // Statements are built after ParentId is set, so they carry the local parent id.
            foreach (var sqlResult in _sqlBuilder.CreateUpdateStatementsByMobileId(downloadedLabour)) {
                connection.Execute(sqlResult.Statement, sqlResult.Parameters);
            }
        }

        private void HandleDeletesWithOfflineChanges(IDbConnection connection, int userProfileConnectionId, Dictionary<long, LabourDeleteData> deleteData, Notification results)
        {
            // Every fetched entry is passed on, including rows already deleted above;
            // HasOfflineChanges in the context lets the handler tell the two cases apart.
            foreach (var pair in deleteData) {
                var context = WorkOrderConflictContext.CreateForWorkTaskLabour(
                    userProfileConnectionId,
                    pair.Value.WorkOrderId,
                    pair.Value.MobileId, 
                    pair.Value.HasOfflineChanges,
                    pair.Value.ServerId
                );
                // Each handler result is appended to the shared notification rather than replacing
                // it.
                results.AddRange(_conflictHandler.ForDelete(connection, context));
            }
        }

        private Dictionary<long, LabourDeleteData> FetchLabourDeleteData(IDbConnection connection, int userProfileConnectionId, string serverIdsFilter)
        {
            // The LEFT JOIN yields one row per matching change log entry, or a single row with
            // HasOfflineChanges 0 when there is none. A labour row with three log entries gives
            // three rows, each with HasOfflineChanges 1.
            const string sql = @"
                SELECT 
                    t.Id MobileId, 
                    t.ServerId, 
                    t.WorkOrderId, 
                    CASE WHEN cl.Id IS NULL THEN 0 ELSE 1 END AS HasOfflineChanges
                FROM 
                    {0} t 
                    LEFT OUTER JOIN WorkOrderChangeLog cl ON cl.TaskLabourId = t.Id 
                WHERE 
                    t.ServerId IN ({1}) AND t.UserProfileConnectionId = {2}";
            // Keyed by ServerId; duplicate rows produced by the join are collapsed to one entry.
            return connection
                .Query<LabourDeleteData>(string.Format(sql, "WorkTaskLabour", serverIdsFilter, userProfileConnectionId))
                .GroupBy(x => x.ServerId)
                .ToDictionary(x => x.Key, x => x.First());
        }

        /// <summary>
        /// Adds the work order id, which the conflict context needs, to the id and change fields of
        /// IdsAndChanges.
        /// </summary>
        private class LabourDeleteData : IdsAndChanges
        {
            public int WorkOrderId { get; set; }
        }
    }
}
