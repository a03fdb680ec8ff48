/*
 * Applies downloaded work task changes to the local WorkTasks table, handling server-side
 * deletions and bulk saves of new or changed tasks, both scoped by UserProfileConnectionId. Each
 * operation runs its SQL inside a savepoint on the connection given by RunRepositoryTaskAsync and
 * calls the work-task conflict handler. It then removes the affected work order entries from the
 * offline cache. Saving maps each task's parent work order from server Id to local Id, so parent
 * work orders must already be stored locally, and afterwards publishes a WorkTasksUpdatedEvent
 * through Messenger.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelnoVel.Core;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Cache;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories.Builders;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    /// <summary>
    /// Repository to manage syncing downloads pipeline.
    /// </summary>
    public class SyncTaskDownloadsRepository : SyncDownloadsRepositoryBase, ISyncTaskDownloadsRepository
    {
		/// <summary>
		/// Offline cache of work orders, tasks and spares; entries keyed by a local work order Id
		/// are removed whenever tasks under it are deleted or saved.
		/// </summary>
		private readonly IOfflineCache _cache;
        /// <summary>
        /// Receives ForDelete calls for fetched server-deleted tasks and ForUpdate calls for each
        /// updated downloaded task.
        /// </summary>
        private ISyncRecordConflictHandlerForWorkTask _conflictHandler;
        private readonly WorkTasksSqlBuilder _sqlBuilder = new WorkTasksSqlBuilder();

        public SyncTaskDownloadsRepository(IDbStore dbStore, IOfflineCache cache, ISyncRecordConflictHandlerForWorkTask conflictHandler) : base(dbStore)
        {
            Check.ArgumentNotNull(cache);
            _cache = cache;
            _conflictHandler = conflictHandler;
        }

        public async Task<Notification> RemoveServerDeletedTasksAsync(int userProfileConnectionId, IEnumerable<long> serverIds)
        {
            var serverIdsFilter = string.Join(",", serverIds);

            // An empty serverIds sequence joins to an empty string, so the method returns success
            // without touching the database.
            if(string.IsNullOrEmpty(serverIdsFilter))
            {
                return Notification.Success();
            }

            return await RunRepositoryTaskAsync(
                connection =>
                {
                    var results = new Notification();

                    // Keyed by task ServerId; each value holds the task's local Id, its parent
                    // work order Id and whether WorkOrderChangeLog has any row for it.
                    var deleteData = FetchTaskDeleteData(connection, userProfileConnectionId, serverIdsFilter);

                    var savePointDeletions = connection.SaveTransactionPoint();

                    // Proceed with deletion of all records with no offline changes
                    DeleteRecords(connection, "WorkTasks", deleteData.Where(x=>!x.Value.HasOfflineChanges).Select(x=>x.Value.MobileId));

                    // Every fetched task goes to the conflict handler, including those just
                    // deleted, with its HasOfflineChanges flag in the context, and the returned
                    // notifications are merged into results.
                    HandleDeletesWithOfflineChanges(connection, userProfileConnectionId, deleteData, results);

                    connection.Release(savePointDeletions);

                    // Clear chache data
                    foreach (var affectedWorkOrderId in deleteData.Select(x=>x.Value.WorkOrderId))
                    {
                        // Cache removal runs for every fetched task's work order, whether its row
                        // was deleted or passed to the conflict handler; WorkOrders and WorkTasks
                        // keys are resolved from the work order Id, while Spares uses the
                        // work-order key factory.
                        _cache.WorkOrders.Remove(_cache.WorkOrders.ResolveKey(affectedWorkOrderId));
                        _cache.WorkTasks.Remove(_cache.WorkTasks.ResolveKey(affectedWorkOrderId));
                        _cache.Spares.Remove(SparesCacheKeyFactory.CreateWorkOrderKey(affectedWorkOrderId));
                    }

                    return results;
                },
                "Sync Tasks Downloads Repository: Removing server deleted tasks");
        }

        private void HandleDeletesWithOfflineChanges(IDbConnection connection, int userProfileConnectionId, 
            Dictionary<long, TaskDeleteData> deleteData, Notification results)
        {
            foreach (var taskData in deleteData)
            {
                // The task ServerId, taken from the dictionary key, is passed last, after the
                // parent work order Id, local task Id and offline-change flag.
                var updateContext = WorkOrderConflictContext.CreateForWorkTask(
                    userProfileConnectionId,
                    taskData.Value.WorkOrderId,
                    taskData.Value.MobileId,
                    taskData.Value.HasOfflineChanges, 
                    taskData.Key);

                // If there are offline changes then a conflict handler is needed.
                results.AddRange(_conflictHandler.ForDelete(connection, updateContext));

            }
        }

        private Dictionary<long, TaskDeleteData> FetchTaskDeleteData(IDbConnection connection, int userProfileConnectionId, string serverIdsFilter)
        {
            // HasOfflineChanges is 1 when at least one change-log row references the task, and
            // ParentId is aliased to WorkOrderId to fill TaskDeleteData; both the id filter and
            // the connection id are formatted into the SQL text.
            var sql = string.Format(@"
SELECT DISTINCT t.Id MobileId, t.ServerId, t.ParentId WorkOrderId, CASE WHEN cl.Id IS NULL THEN 0 ELSE 1 END AS HasOfflineChanges
FROM WorkTasks t 
LEFT OUTER JOIN WorkOrderChangeLog cl ON cl.TaskId = t.Id 
WHERE t.ServerId IN ({0})  AND t.UserProfileConnectionId = {1}",
                serverIdsFilter, userProfileConnectionId);

            // Several change-log rows for one task give identical rows, which DISTINCT collapses,
            // so each ServerId appears once for ToDictionary.
            return connection.Query<TaskDeleteData>(sql).ToDictionary(x=>x.ServerId, x=>x);
        }

        /// <summary>
        /// Row shape for the delete query, adding the parent work order Id to the MobileId,
        /// ServerId and HasOfflineChanges members inherited from IdsAndChanges.
        /// </summary>
        private class TaskDeleteData : IdsAndChanges 
        {
            public int WorkOrderId { get; set; }
        } 

        public async Task<Notification> SaveDownloadedTasksAsync(int userProfileConnectionId, List<WorkTask> downloadedTasks, Dictionary<long, ServerTaskData> serverIdsByServerTaskId)
        {
            Check.ArgumentNotNull(downloadedTasks);

            // An empty downloadedTasks list gives an empty filter and returns an empty
            // Notification before any query.
            var serverIdFilter = string.Join(",", downloadedTasks.Select(x => x.ServerId));
            
            if(string.IsNullOrEmpty(serverIdFilter))
            {
                return new Notification();
            }

            return await RunRepositoryTaskAsync(
                connection =>
                {
                    var newWorkTasks = new List<WorkTask>();
                    var updatedWorkTasks = new List<WorkTask>();
                    var mobileIdsByServerId = FetchMobileIdsForServerIds(connection, userProfileConnectionId, "WorkTasks", serverIdFilter);

                    var parentWorkOrderServerIdFilter = string.Join(",", serverIdsByServerTaskId.Select(x=>x.Value.WorkOrderId));
                    // Parent lookups cover every entry in serverIdsByServerTaskId, not only the
                    // parents of downloadedTasks.
                    var mobileIdsByWorkOrderServerId = FetchMobileIdsForServerIds(connection, userProfileConnectionId, "WorkOrders", parentWorkOrderServerIdFilter);

                    foreach (var task in downloadedTasks)
                    {
                        // Each downloaded task must have an entry in serverIdsByServerTaskId and
                        // its parent work order a local row, otherwise the dictionary indexers
                        // throw KeyNotFoundException.
                        var parentTaskData = serverIdsByServerTaskId[task.ServerId];
                        
                        if (mobileIdsByServerId.TryGetValue(task.ServerId, out int mobileId))
                        {
                            updatedWorkTasks.Add(task);
                            // For example ServerId 501 already stored as local Id 7 is updated
                            // through Id 7, while an unknown ServerId 502 is inserted; both get
                            // ParentId set to their parent work order's local Id.
                            task.Id = mobileId;
                            task.ParentId = mobileIdsByWorkOrderServerId[parentTaskData.WorkOrderId];
                            continue;
                        }
                        newWorkTasks.Add(task);
                        task.ParentId = mobileIdsByWorkOrderServerId[parentTaskData.WorkOrderId];
                    }

                    var savePoint = connection.SaveTransactionPoint();

                    foreach (var taskToInsert in newWorkTasks)
                    {
                        var statement = _sqlBuilder.CreateInsertStatement(taskToInsert);
                        connection.Execute(statement.Statement, statement.Parameters);
                    }

                    foreach (var taskToUpdate in updatedWorkTasks)
                    {
                        // Each update is built singly by local Id so the conflict handler can be
                        // called for that task straight after its row changes.
                        var statement = _sqlBuilder.CreateUpdateStatementsByMobileId(
                            new List<WorkTask>{taskToUpdate}).First();

                        connection.Execute(statement.Statement, statement.Parameters);

                        // The offline-change flag is passed as false for every downloaded update.
                        var updateContext = WorkOrderConflictContext.CreateForWorkTask(
                            userProfileConnectionId,
                            taskToUpdate.ParentId.Value,
                            taskToUpdate.Id.Value,
                            false,
                            taskToUpdate.ServerId);

                        _conflictHandler.ForUpdate(connection, updateContext);
                    }

                    // Only updated tasks can have earlier download-save errors to clear, since new
                    // rows have no local Id yet at this point.
                    ClearTaskDownloadErrors(connection, updatedWorkTasks.Select(x => x.Id.Value));

                    connection.Release(savePoint);

                    // Inserted tasks are read back by ServerId so the caller's WorkTask objects
                    // carry their new local Ids before the event is published.
                    var serverIdsByNewMobileId =
                        FetchMobileIdsForServerIds(connection, userProfileConnectionId, "WorkTasks", string.Join(",", newWorkTasks.Select(x => x.ServerId)));

                    foreach (var newWorkTask in newWorkTasks)
                    {
                        newWorkTask.Id = serverIdsByNewMobileId[newWorkTask.ServerId];
                    }

                    // Cache keys are resolved from the parent work orders' local Ids, and Distinct
                    // removes repeated Ids so each key is removed once.
                    foreach (var changedData in mobileIdsByWorkOrderServerId.Values.Distinct())
                    {
                        _cache.WorkTasks.Remove(_cache.WorkTasks.ResolveKey(changedData));
                    }

                    // The event carries the full downloaded list, with inserted and updated tasks
                    // together.
                    Messenger.Publish(new WorkTasksUpdatedEvent(this, new CollectionUpdatedEventArgs<WorkTask>(downloadedTasks, true)));

                    return Notification.Success();
                },
                "Sync Task Downloads Repository: Bulk saving downloaded tasks");
        }

        private void ClearTaskDownloadErrors(IDbConnection connection, IEnumerable<int> taskIds)
        {
            var filter = string.Join(",", taskIds);
            if (string.IsNullOrEmpty(filter))
            {
                // No records to check on.
                return;
            }

            // Removes only DownloadSave errors attached to the task itself, leaving errors tied to
            // its spares or labour; the task Ids are joined into the IN clause and the error type
            // is bound as a parameter.
            var sql = "DELETE FROM WorkOrderErrors WHERE WorkTaskId IN (" + filter + ") AND ErrorType = ? AND WorkTaskSpareId IS NULL AND WorkTaskLabourId IS NULL";

            connection.Execute(sql, ErrorType.DownloadSave);
        }
    }
}
