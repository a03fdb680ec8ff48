/*
 * Holds shared helpers and id-carrying types used when applying server downloads to local work
 * order tables. The helpers build comma-joined IN lists from id sets and return early when a list
 * is empty, so no SQL runs for empty input. They delete rows by mobile id, clear download-save
 * errors for task details, and read delete candidates with an offline-change flag. They also map
 * server task ids to the mobile task and work order ids stored in WorkTasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoVel.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    /// <summary>
    /// Immutable pair of a server task id and its server work order id.
    /// </summary>
    public class ServerTaskData
    {
        public ServerTaskData(long taskId, long workOrderId)
        {
            TaskId = taskId;
            WorkOrderId = workOrderId;
        }
        public long TaskId { get; }
        public long WorkOrderId { get; }
    }

    public class ServerWorkOrderDowntimeData
    {
        public ServerWorkOrderDowntimeData(long workOrderDowntimeId, long workOrderId)
        {
            WorkOrderDowntimeId = workOrderDowntimeId;
            WorkOrderId = workOrderId;
        }

        public long WorkOrderDowntimeId { get; }
        public long WorkOrderId { get; }
    }

    /// <summary>
    /// Adds the server id of a task detail record to its task and work order pair.
    /// </summary>
    public class ServerTaskDetailData : ServerTaskData
    {
        public ServerTaskDetailData(long taskDetailRecordId, long taskId, long workOrderId)
            : base(taskId, workOrderId)
        {
            TaskDetailRecordId = taskDetailRecordId;
        }

        public long TaskDetailRecordId { get; }
    }     


    public abstract class SyncDownloadsRepositoryBase : RepositoryBase
    {
        protected SyncDownloadsRepositoryBase(IDbStore dbStore)
            : base(dbStore)
        {}

        /// <summary>
        /// The column name goes straight into the SQL text, so only WorkTaskSpareId or
        /// WorkTaskLabourId are accepted; any other value fails the assertion with
        /// ArgumentException.
        /// </summary>
        protected void ClearTaskDetailDownloadErrors(IDbConnection connection, IEnumerable<int> taskDetailIds, string taskDetailErrorColumnName)
        {
            Check.Assert<ArgumentException>(
                taskDetailErrorColumnName == "WorkTaskSpareId" 
                || taskDetailErrorColumnName == "WorkTaskLabourId", 
                () => $"Invalid taskDetailErrorColumnName: {taskDetailErrorColumnName}");

            var filter = string.Join(",", taskDetailIds);

            if (string.IsNullOrEmpty(filter))
                return;

            var sql = $@"DELETE FROM WorkOrderErrors WHERE {taskDetailErrorColumnName} IN ({filter}) AND ErrorType = ?";
            connection.Execute(sql, ErrorType.DownloadSave);
        }

        /// <summary>
        /// Both the table name and the ids are placed into the SQL text. An empty id set returns
        /// without executing anything.
        /// </summary>
        protected void DeleteRecords(IDbConnection connection, string tableName, IEnumerable<int> mobileIds)
        {
            var filter = string.Join(",", mobileIds);
            if (string.IsNullOrEmpty(filter))
                return;

            connection.Execute($"DELETE FROM {tableName} WHERE Id IN ({filter})");
        }

        /// <summary>
        /// changeLogColumnName selects the WorkOrderChangeLog column that points at tableName's Id.
        /// A row gets HasOfflineChanges 1 when at least one log entry matches, and DISTINCT folds
        /// several entries into one row. The caller must pass a non-empty serverIdsFilter, since
        /// there is no empty check here.
        /// </summary>
        protected Dictionary<long, IdsAndChanges> FetchDeleteData(IDbConnection connection, int userProfileConnectionId, string tableName, string changeLogColumnName, string serverIdsFilter)
        {
            var sql = $@"
SELECT DISTINCT
b.Id MobileId,
b.ServerId, 
CASE WHEN cl.Id IS NULL THEN 0 ELSE 1 END AS HasOfflineChanges
FROM 
    {tableName} b 
    LEFT OUTER JOIN WorkOrderChangeLog cl ON cl.{changeLogColumnName} = b.Id 
WHERE 
    b.ServerId IN ({serverIdsFilter}) AND b.UserProfileConnectionId = {userProfileConnectionId}";

            return connection.Query<IdsAndChanges>(sql).ToDictionary(x => x.ServerId, x => x);
        }

        protected class IdsAndChanges : ServerMobileIds
        {
            public bool HasOfflineChanges { get; set; }            
        }

        /// <summary>
        /// Only the TaskId of each value is used. Repeated task ids just repeat in the IN list, and
        /// the result has one entry per matching WorkTasks row.
        /// </summary>
        protected Dictionary<long, MobileParentIds> FetchMobileParentIds<T>(IDbConnection connection, int userProfileConnectionId, Dictionary<long, T> serverIdsByServerLabourId) where T : ServerTaskData
        {
            var serverWorkTaskIds = serverIdsByServerLabourId.Select(x => x.Value.TaskId);
            return FetchWorkOrderIdsAndServerIds(connection, userProfileConnectionId, serverWorkTaskIds);
        }

        /// <summary>
        /// Keyed by server task id. For example, a WorkTasks row with ServerId 500, Id 12 and
        /// ParentId 4 gives 500 mapped to MobileTaskId 12 and MobileWorkOrderId 4.
        /// </summary>
        Dictionary<long, MobileParentIds> FetchWorkOrderIdsAndServerIds(IDbConnection connection, int connectionId, IEnumerable<long> serverIds)
        {
            var filter = string.Join(",", serverIds);
            if (string.IsNullOrEmpty(filter))
                return new Dictionary<long, MobileParentIds>();

            var sql = $"SELECT ServerId ServerTaskId, Id MobileTaskId, ParentId MobileWorkOrderId FROM WorkTasks WHERE UserProfileConnectionId = {connectionId} AND ServerId IN ({filter})";
            return connection.Query<MobileParentIds>(sql).Select(x => new { x.ServerTaskId, WorkOrderIds = x }).ToDictionary(x => x.ServerTaskId, x => x.WorkOrderIds);
        }
    }

    /// <summary>
    /// Filled from the WorkTasks query through its column aliases.
    /// </summary>
    public class MobileParentIds
    {
        public int MobileTaskId { get; set; }
        public int MobileWorkOrderId { get; set; }
        public long ServerTaskId { get; set; }
    }

}
