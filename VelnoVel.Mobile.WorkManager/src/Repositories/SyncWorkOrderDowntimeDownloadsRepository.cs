/*
 * Keeps the local WorkOrderDowntimes table in step with downtimes downloaded from the server for
 * one user profile connection. Server ids are mapped to local mobile ids through
 * FetchMobileIdsForServerIds, so each downloaded downtime is either updated under its existing
 * mobile id or inserted, and its ParentId is set to the mobile id of its work order. For
 * server-side deletes, rows without change log entries are deleted directly, and every matched row
 * is then passed with its offline-change flag to the conflict handler. The async methods write
 * between SaveTransactionPoint and Release, while the methods that take a connection leave
 * transactions to their caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelnoVel.Core;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories.Builders;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public class SyncWorkOrderDowntimeDownloadsRepository : SyncDownloadsRepositoryBase, ISyncWorkOrderDowntimeDownloadsRepository
    {
        /// <summary>
        /// A single builder instance produces the statement and parameter pairs for every insert
        /// and update in this class.
        /// </summary>
        private readonly WorkOrderDowntimesSqlBuilder _sqlBuilder = new WorkOrderDowntimesSqlBuilder();
        private readonly ISyncRecordConflictHandlerForWorkOrderDowntime _conflictHandler;

        public SyncWorkOrderDowntimeDownloadsRepository(IDbStore dbStore, ISyncRecordConflictHandlerForWorkOrderDowntime conflictHandler) : base(dbStore)
        {
            _conflictHandler = conflictHandler;
        }

        /// <summary>
        /// Maps each work order server id to its mobile and server id pair for one connection. An
        /// empty list joins to an empty string, so an empty dictionary is returned without running
        /// a query. ToDictionary throws if the query yields the same ServerId twice.
        /// </summary>
        public Dictionary<long, WorkOrderMobileIds> FetchWorkOrderIds(IDbConnection connection,
                                                                      int userProfileConnectionId,
                                                                      List<long> serverWorkOrderIds)
        {
            var workOrderServerIds = string.Join(",", serverWorkOrderIds);
            if (string.IsNullOrEmpty(workOrderServerIds))
            {
                return new Dictionary<long, WorkOrderMobileIds>();
            }

            var fetchSql = $@"
SELECT ServerId WorkOrderServerId, Id WorkOrderMobileId 
FROM WorkOrders 
WHERE UserProfileConnectionId = {userProfileConnectionId} AND ServerId IN ({workOrderServerIds})";

            // For example, ids [10, 12] become the filter "10,12", and a row with ServerId 10 and
            // Id 3 becomes the entry 10 mapped to {WorkOrderMobileId 3, WorkOrderServerId 10}.
            return connection.Query<WorkOrderMobileIds>(fetchSql).Select(x => new { x.WorkOrderServerId, Value = x })
                             .ToDictionary(x => x.WorkOrderServerId, x => x.Value);
        }

        /// <summary>
        /// Server ids with no local row are absent from deleteData and are ignored. An empty id
        /// list returns success without starting a repository task.
        /// </summary>
        public async Task<Notification> RemoveServerDeletedWorkOrderDowntimesAsync(int userProfileConnectionId, IEnumerable<long> serverIds)
        {
            var serverIdsFilter = string.Join(",", serverIds);
            if (String.IsNullOrEmpty(serverIdsFilter))
            {
                return Notification.Success();
            }

            return await RunRepositoryTaskAsync(connection =>
            {
                var results = new Notification();
                var deleteData = FetchWorkOrderDowntimeDeleteData(connection, userProfileConnectionId, serverIdsFilter);

                // The direct delete and all conflict handling run between this transaction point
                // and its Release.
                var transactionPoint = connection.SaveTransactionPoint();
                DeleteRecords(connection, "WorkOrderDowntimes", deleteData.Where(x => !x.Value.HasOfflineChanges)
                                                                               .Select(x => x.Value.MobileId));

                // Rows deleted just above still reach ForDelete here, with HasOfflineChanges
                // false.
                HandleDeletesWithOfflineChanges(connection, userProfileConnectionId, deleteData, results);

                connection.Release(transactionPoint);
                return results;
            }, "Sync WorkOrderDowntimes Downloads Repository: Removing server deleted WorkOrderDowntimes");
        }

        /// <summary>
        /// Every downloaded downtime needs a non-null ServerId and an entry in
        /// serverIdsByServerWorkOrderDowntimeId, and that entry's WorkOrderId must already exist in
        /// WorkOrders. Otherwise .Value or a dictionary indexer throws during the loop.
        /// </summary>
        public async Task<Notification> SaveDownloadedWorkOrderDowntimesAsync(int userProfileConnectionId, List<WorkOrderDowntime> downloadedWorkOrderDowntimes,
                                                                      Dictionary<long, ServerWorkOrderDowntimeData> serverIdsByServerWorkOrderDowntimeId)
        {
            Check.ArgumentNotNull(downloadedWorkOrderDowntimes);

            var serverIdFilter = string.Join(",", downloadedWorkOrderDowntimes.Select(x => x.ServerId));
            // An empty list returns a new Notification without touching the database.
            if (string.IsNullOrEmpty(serverIdFilter))
            {
                return new Notification();
            }

            return await RunRepositoryTaskAsync(connection =>
            {
                var toInsert = new List<WorkOrderDowntime>();
                var toUpdate = new List<WorkOrderDowntime>();

                // Looked up once before the loop. A ServerId found here means the downtime already
                // exists locally and is updated under that mobile id.
                var downtimeMobileIdsByServerId =
                    FetchMobileIdsForServerIds(connection, userProfileConnectionId, "WorkOrderDowntimes", serverIdFilter);
                
                var workOrderServerIds = String.Join(",", serverIdsByServerWorkOrderDowntimeId.Select(x => x.Value.WorkOrderId));
                var workOrderMobileIdsByServerIds = FetchMobileIdsForServerIds(connection, userProfileConnectionId, "WorkOrders", workOrderServerIds);
                
                foreach (var downloadedWorkOrderDowntime in downloadedWorkOrderDowntimes)
                {
                    var extraData = serverIdsByServerWorkOrderDowntimeId[downloadedWorkOrderDowntime.ServerId.Value];
                    // For example, if server id 500 maps to mobile id 7, the item takes Id 7 and
                    // goes to toUpdate. Server id 501, with no local row, goes to toInsert and
                    // keeps its Id unset until after the insert.
                    if (downtimeMobileIdsByServerId.TryGetValue(downloadedWorkOrderDowntime.ServerId.Value, out var mobileId))
                    {
                        toUpdate.Add(downloadedWorkOrderDowntime);
                        downloadedWorkOrderDowntime.Id = mobileId;
                        downloadedWorkOrderDowntime.ParentId = workOrderMobileIdsByServerIds[extraData.WorkOrderId];
                    }
                    else
                    {
                        toInsert.Add(downloadedWorkOrderDowntime);
                        downloadedWorkOrderDowntime.ParentId = workOrderMobileIdsByServerIds[extraData.WorkOrderId];
                    }
                }

                var transactionPoint = connection.SaveTransactionPoint();

                foreach (var insert in toInsert)
                {
                    var result = _sqlBuilder.CreateInsertStatement(insert);
                    connection.Execute(result.Statement, result.Parameters);
                }

                foreach (var update in toUpdate)
                {
                    // Updates are built one at a time, and each is followed at once by ForUpdate.
                    // ForUpdate is given false where the delete path passes HasOfflineChanges.
                    var result = _sqlBuilder.CreateUpdateStatementsByMobileId(new List<WorkOrderDowntime> { update }).First();
                    connection.Execute(result.Statement, result.Parameters);
                    var conflictContext = WorkOrderConflictContext.CreateForWorkOrderDowntime(userProfileConnectionId, update.ParentId.Value, update.Id.Value, false, update.ServerId);
                    _conflictHandler.ForUpdate(connection, conflictContext);
                }

                // Only the updated rows have mobile ids at this point, so their earlier
                // DownloadSave errors are cleared.
                ClearWorkOrderDowntimeDownloadErrors(connection, toUpdate.Select(x => x.Id.Value));

                connection.Release(transactionPoint);

                // Inserted rows get their generated mobile ids by querying again on their
                // ServerIds. This fills Id before the event carries them.
                var insertedMobileIdsForServerIds =
                    FetchMobileIdsForServerIds(connection, userProfileConnectionId, "WorkOrderDowntimes", string.Join(",", toInsert.Select(x => x.ServerId)));

                foreach (var workOrderDowntime in toInsert)
                {
                    workOrderDowntime.Id = insertedMobileIdsForServerIds[workOrderDowntime.ServerId.Value];
                }

                // The event lists every downloaded downtime, whether it was inserted or updated.
                Messenger.Publish(new WorkOrderDowntimesUpdatedEvent(this, new CollectionUpdatedEventArgs<WorkOrderDowntime>(downloadedWorkOrderDowntimes, true)));
                return Notification.Success();
            }, "Sync WorkOrderDowntime Downloads Repository: Bulk saving downloaded workOrderDowntimes");
        }

        /// <summary>
        /// Runs on the connection it is given and takes no transaction point. Id and ParentId are
        /// written exactly as the caller set them, and an empty list does nothing.
        /// </summary>
        public void InsertDownloadedDowntimes(IDbConnection connection, List<WorkOrderDowntime> downloadedDowntime)
        {
            if (downloadedDowntime.Count <= 0)
                return;
            
            foreach (var downtime in _sqlBuilder.CreateInsertStatements(downloadedDowntime))
            {
                connection.Execute(downtime.Statement, downtime.Parameters);   
            }
        }

        /// <summary>
        /// Returns a map from downtime server id to mobile id for the given server ids.
        /// </summary>
        public Dictionary<long, int> FetchExistingDowntimesIds(IDbConnection connection, int userProfileConnectionId, List<long> serverIds)
        {
            var serverIdsString = string.Join(",", serverIds);
            return FetchMobileIdsForServerIds(connection, userProfileConnectionId, "WorkOrderDowntimes", serverIdsString);
        }

        /// <summary>
        /// ParentId is resolved from ParentServerId through WorkOrders. The updates then match on
        /// mobile id, so each item's Id must already be set. A null ParentServerId, or one with no
        /// local work order, throws.
        /// </summary>
        public void UpdateDownloadedDowntimes(IDbConnection connection, int userProfileConnectionId, List<WorkOrderDowntime> downloadedDowntimes)
        {
            var workOrderServerIds = string.Join(",", downloadedDowntimes.Select(x => x.ParentServerId));
            var workOrderMobileIdsForServerIds = FetchMobileIdsForServerIds(connection,
                userProfileConnectionId, "WorkOrders", workOrderServerIds);
            foreach (var downloadedDowntime in downloadedDowntimes)
            {
                downloadedDowntime.ParentId = workOrderMobileIdsForServerIds[downloadedDowntime.ParentServerId.Value];
            }

            foreach (var downtime in _sqlBuilder.CreateUpdateStatementsByMobileId(downloadedDowntimes))
            {
                connection.Execute(downtime.Statement, downtime.Parameters);
            }
        }

        /// <summary>
        /// Deletes only DownloadSave errors for these downtime mobile ids and leaves other error
        /// types in place. Empty input returns without running a query.
        /// </summary>
        private void ClearWorkOrderDowntimeDownloadErrors(IDbConnection connection, IEnumerable<int> workOrderDowntimeIds)
        {
            var workOrderDowntimeMobileIds = string.Join(",", workOrderDowntimeIds);
            if (string.IsNullOrEmpty(workOrderDowntimeMobileIds))
            {
                return;
            }

            var deleteSql = $@"DELETE FROM WorkOrderErrors WHERE WorkOrderDowntimeId IN ({workOrderDowntimeMobileIds}) AND ErrorType = ?";
            connection.Execute(deleteSql, ErrorType.DownloadSave);
        }

        /// <summary>
        /// Returns a map keyed by ServerId. HasOfflineChanges is 1 when at least one
        /// WorkOrderChangeLog row references the downtime.
        /// </summary>
        private Dictionary<long, WorkOrderDowntimeDeleteData> FetchWorkOrderDowntimeDeleteData(IDbConnection connection, int userProfileConnectionId, string serverIdsFilter)
        {
            // The LEFT JOIN returns a row for each change log entry. DISTINCT collapses the
            // repeated rows of a downtime with several entries, so each ServerId appears once
            // for ToDictionary.
            var fetchSql = $@"
SELECT DISTINCT t.Id MobileId, t.ServerId, t.ParentId WorkOrderId, CASE WHEN cl.Id IS NULL THEN 0 ELSE 1 END AS HasOfflineChanges
FROM WorkOrderDowntimes t 
LEFT OUTER JOIN WorkOrderChangeLog cl ON cl.WorkOrderDowntimeId = t.Id 
WHERE t.ServerId IN ({serverIdsFilter})  AND t.UserProfileConnectionId = {userProfileConnectionId}";

            return connection.Query<WorkOrderDowntimeDeleteData>(fetchSql).ToDictionary(x => x.ServerId, x => x);
        }

        /// <summary>
        /// Calls ForDelete for every entry, with or without offline changes, passing the work
        /// order, mobile and server ids. Each returned notification is added to results.
        /// </summary>
        private void HandleDeletesWithOfflineChanges(IDbConnection connection, int userProfileConnectionId,
                                                     Dictionary<long, WorkOrderDowntimeDeleteData> deleteData, Notification results)
        {
            foreach (var item in deleteData)
            {
                var conflictContext = WorkOrderConflictContext.CreateForWorkOrderDowntime(userProfileConnectionId, item.Value.WorkOrderId, item.Value.MobileId, item.Value.HasOfflineChanges, item.Key);
                results.AddRange(_conflictHandler.ForDelete(connection, conflictContext));
            }
        }

        /// <summary>
        /// Holds one row from the FetchWorkOrderIds query. Its property names match the column
        /// aliases in that SELECT.
        /// </summary>
        public class WorkOrderMobileIds
        {
            public int WorkOrderMobileId { get; set; }
            public long WorkOrderServerId { get; set; }
        }

        /// <summary>
        /// Adds the parent work order id, selected from ParentId under the alias WorkOrderId, to
        /// the ids and change flag read by the delete query.
        /// </summary>
        class WorkOrderDowntimeDeleteData : IdsAndChanges
        {
            public int WorkOrderId { get; set; }
        }
    }
}
