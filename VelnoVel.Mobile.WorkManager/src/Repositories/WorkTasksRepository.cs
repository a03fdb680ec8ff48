/*
 * Reads and writes work tasks in the local database, keeping a cached task list per work order and
 * a change log in step with each write. Reads go through FetchTasks, which serves tasks from the
 * cache or queries them, adds sub-task, follow-up and spares counts, and then groups them. Offline
 * edits write a WorkTasksOfflineState row plus a SaveTask change log entry under a savepoint,
 * while status changes only add a change log entry. Confirming an upload or undoing offline
 * changes clears the offline state, the upload errors and the work order's cached list, so later
 * reads reload from the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Cache;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories.Builders;

namespace VelnoVel.Mobile.WorkManager.Repositories
{    
    /// <summary>
    /// Uses the change log and error repositories for the entries and errors it writes or clears,
    /// and uses the offline cache for task lists.
    /// </summary>
    public class WorkTasksRepository : RepositoryBase, IWorkTasksRepository
    {
        public WorkTasksRepository(IDbStore dbStore,
            IWorkTasksHelper workTasksHelper,
            IChangeLogRepository changeLogRepository,
            IWorkOrderErrorsRepository errorsRepository,
            IOfflineCache cache)
            : base(dbStore)
        {
            _workTasksHelper = workTasksHelper;
            _changeLogRepository = changeLogRepository;
            _errorsRepository = errorsRepository;
            _cache = cache;
        }

        /// <summary>
        /// Called once a change log entry has reached the server. The savepoint is released only
        /// when error deletion reports no problems, and the work order's cached list is dropped at
        /// that same point so the next FetchTasks reloads.
        /// </summary>
        public Notification ConfirmUpload(IDbConnection connection, WorkOrderChangeLogEntry entry)
        {
            var results = new Notification();

            // fetch the work task in order to work backwards and figure out if its subtask and/or followup task 
            var workTask = FetchWorkTaskById(connection, entry.TaskId.Value);

            // All of the work order's change log entries are read so the check for pending saves
            // below can run in memory.
            var allChangeLogEntriesForWorkOrder = _changeLogRepository.FetchWorkOrderChangeLog(connection, entry.WorkOrderId);


            var transactionPoint = connection.SaveTransactionPoint();
            // Other SaveTask entries for the same task with a different SnapshotId mean a newer
            // edit is still queued. For example, with snapshots A and B pending and A being
            // confirmed, the count is 1, so the offline state is kept for B.
            bool thereAreOtherWorkTaskChangeLogEntriesWaitingToBeUploaded =
                allChangeLogEntriesForWorkOrder.Count(x => x.SnapshotId != entry.SnapshotId && x.TaskId == workTask.Id && x.Change == ChangeType.SaveTask ) > 0;

            if (entry.Change == ChangeType.SaveTask && !thereAreOtherWorkTaskChangeLogEntriesWaitingToBeUploaded)
            {
                // Passing false makes SaveBaseTask update the existing WorkTasks row instead of
                // inserting one.
                SaveBaseTask(connection, workTask, false);

                //delete the offline state
                connection.Execute(SqlConstants.SqlDeleteWorkTaskOfflineState, workTask.Id); 
            }

            // Upload errors are removed for the task's error path, built from its connection, work
            // order and task ids, whether or not the branch above ran.
            results.AddRange(_errorsRepository.DeleteErrors(connection, ErrorPathBuilder.ForTask(workTask.UserProfileConnectionId, workTask.ParentId.Value, workTask.Id.Value), ErrorType.Upload ));

            if (results.IsValid())
            {
                connection.Release(transactionPoint);
                _cache.WorkTasks.Remove(_cache.WorkTasks.ResolveKey(workTask.ParentId.Value));
            }

            return results;
        }
        // NOTE: useCache argument is only false inside RepositoryServices.cs file.  I am sure there is 
        // a better solution that does not require it be passed around but I could not figure one out unfortunately.
        public List<WorkTask> FetchTasks(IDbConnection connection, int workOrderId, Notification results, bool useCache = true)
        {
            // A cache miss yields an empty list, so a work order whose cached list is empty is
            // also read again from the database.
            var tasks = useCache
                ? _cache.WorkTasks.Read(_cache.WorkTasks.ResolveKey(workOrderId), new List<WorkTask>())
                : new List<WorkTask>();
            if (tasks.Count == 0)
            {
                var sql = _sqlBuilder.CreateWorkTasksSelectSqlByWorkOrderId(workOrderId);
                tasks = connection.Query<WorkTask>(sql.Statement, sql.Parameters);
                foreach (var task in tasks)
                {
                    // Counts are filled in before caching, so cached tasks already carry them.
                    LoadTaskState(connection, task);
                }
                if (useCache)
                {
                    _cache.WorkTasks.AddOrUpdate(_cache.WorkTasks.ResolveKey(workOrderId), tasks);
                }
            }

            // ReSharper disable once RedundantArgumentName
            var groupedTasks = _workTasksHelper.SortTasksByMainTaskGroups(tasks, listSortingColumn:null);
            return groupedTasks;
        }
        // NOTE: useCache argument is only false inside RepositoryServices.cs file.  I am sure there is 
        // a better solution that does not require it be passed around but I could not figure one out unfortunately.
        public async Task<List<WorkTask>> FetchTasksAsync(int workOrderId, Notification results, bool useCache = true)
        {
            var description = $"Work Tasks Repository: Fetch Tasks for Work Order={workOrderId}";
            // Runs FetchTasks through the base runner, which supplies the connection, and labels
            // the operation with the description.
            return await base.RunRepositoryTaskAsync(
                (connection, notification) => FetchTasks(connection, workOrderId, results, useCache) ,
                results, description);
        }


        public async Task<Notification> SaveOfflineTaskAsync(WorkTask task)
        {
            // A single task is treated as a one-item batch so it gets the same savepoint and event
            // handling.
            return await SaveOfflineTasksAsync(new List<WorkTask>() {task});
        }

        public async Task<Notification> SaveOfflineTasksAsync(List<WorkTask> tasks)
        {
            var description = $"Work Tasks Repository: Saving {tasks.Count} Tasks";
            return await RunRepositoryTaskAsync(connection =>
            {
                var results = new Notification();
                // All tasks share one savepoint, which is released only if every task saved
                // without errors.
                var transactionPoint = connection.SaveTransactionPoint();

                foreach (var task in tasks)
                {
                    // Only tasks that already have a local Id are supported, because the offline
                    // state table is keyed by WorkTaskId.
                    Check.Assert(task.Id != null, () => "Offline inserting of work tasks is not supported");

                    SaveWorkTaskOfflineState(connection, task, results);
                    if (!results.IsValid())
                    {
                        // Stops at the first failing task, which leaves the savepoint unreleased
                        // and raises no event.
                        break;
                    }
                    // Counts are refreshed on the in-memory task so the event carries current
                    // values.
                    LoadTaskState(connection, task); 
                }

                if (results.IsValid())
                {
                    connection.Release(transactionPoint);
                    // Raising the event also drops the cached list for each affected work order,
                    // and false marks the change as local instead of from the server.
                    RaiseWorkTasksUpdatedEvent(tasks, false);
                }
                return results;
            }, description);
        }
        public async Task<Notification> StartWorkTaskAsync(int workOrderId, 
                                                int workTaskId, 
                                                string reason, 
                                                int? preconfiguredReasonId, 
                                                BarcodeInputMethodType? barcodeInputMethod, 
                                                Notification results)
        {
            return await RunRepositoryTaskAsync(connection =>
                {
                    // Starting a task records only a StartTask change log entry. No GPS text is
                    // captured on this path, and the task row is not rewritten here.
                    var saveParameters = new SaveTaskActionParameters
                    {
                        WorkOrderId = workOrderId,
                        WorkTaskId = workTaskId,
                        ChangeType = ChangeType.StartTask,
                        BarcodeInputMethod = barcodeInputMethod,
                        PreconfiguredReasonId = preconfiguredReasonId,
                        Reason = reason,
                        GpsPositionWellKnownText = null
                    };

                    SaveTaskStatus(connection, saveParameters, results);
                    return results;
                },
                $"Work Tasks Repository:  Start Work Task: WorkOrderId {workOrderId}, WorkTaskId: {workTaskId}");
        }
        public async Task<Notification> UndoOfflineTaskChangesAsync(int userProfileConnectionId, WorkOrderChangeLogEntry changeLogEntry)
        {
            const string description = "Work Order Task Repository:  Undo offline work order task changes";
            return await RunRepositoryTaskAsync(connection =>
                {
                    // The change log entry, offline state and upload errors are removed under one
                    // savepoint, which is released only after the tasks have been fetched again
                    // and the event raised.
                    var transactionPoint = connection.SaveTransactionPoint();

                    //remove the change log entry for this work task
                    _changeLogRepository.DeleteWorkOrderChangeLogEntry(connection, changeLogEntry);

                    // remove the offline state
                    connection.Execute(SqlConstants.SqlDeleteWorkTaskOfflineState, changeLogEntry.TaskId);

                    //remove any errors that exist for this offline task
                    _errorsRepository.DeleteErrors(connection, ErrorPathBuilder.ForTask(userProfileConnectionId,
                        changeLogEntry.WorkOrderId, changeLogEntry.TaskId.Value),
                        ErrorType.Upload);

                    var results = new Notification();
                    // The cache is skipped because its list may still hold the undone values. The
                    // event then drops that list and notifies subscribers.
                    var tasks = FetchTasks(connection, changeLogEntry.WorkOrderId, results, useCache:false); // not using cache because we know there are changes
                    RaiseWorkTasksUpdatedEvent(tasks);

                    connection.Release(transactionPoint);
                },
                description);
        }

        #region Private Methods
        /// <summary>
        /// The connection's Execute and ExecuteScalar calls bind the positional ? placeholders in
        /// argument order, so the argument lists passed with these statements must follow the
        /// column order shown.
        /// </summary>
        private static class SqlConstants
        {
            /// <summary>
            ///      Fetch the number of follow-up tasks for this work task.
            /// </summary>
            public const string SqlFetchFollowUpTaskCount =
                @"

                SELECT 
                    COUNT(WT.Id) 
                FROM 
                    WorkTasks WT                     
                WHERE 
                    (WT.ParentId = ?)  AND (WT.AssetTaskId = ?) AND (WT.FollowUpTaskId IS NOT NULL)";
            /// <summary>
            ///      Fetch the number of spares for this work task.
            /// </summary>
            public const string SqlFetchSparesCount =
                @"SELECT COUNT(Id) FROM WorkTaskSpares WHERE ParentId = ?";
            /// <summary>
            ///      Fetch the number of sub tasks for this work task.
            /// </summary>
            public const string SqlFetchSubTaskCount =
                @"

                SELECT 
                    COUNT(WT.Id) 
                FROM 
                    WorkTasks WT                     
                WHERE 
                    (WT.ParentId = ?) AND (WT.AssetTaskId = ?) AND (WT.SubTaskId IS NOT NULL)";

            /// <summary>
            ///      used when uploading a task. This indicates that the task has been pushed to the server.
            /// </summary>
            public const string SqlDeleteWorkTaskOfflineState = @"DELETE FROM WorkTasksOfflineState WHERE (WorkTaskId = ?)";

            /// <summary>
            ///      Updates the task offline state information. It is called from the SaveWorkTaskOfflineState method.
            /// </summary>
            public const string SqlUpdateWorkTasksOfflineState = @"
                
                UPDATE WorkTasksOfflineState
                        SET  
                            CompletedOn = ?, 
                            CompletedOnMeterReading = ?, 
                            InspectionPassed = ?, 
                            IsComplete = ?, 
                            MonitoringPointReadingValue = ?,
                            Notes = ?
                    WHERE
                        (WorkTaskId = ?)";
            /// <summary>
            ///     This is used as the default database record for the work tasks if there is not already an offline state record for this task.
            /// </summary>
            public const string SqlInsertWorkTasksOfflineState = @"INSERT INTO WorkTasksOfflineState(WorkTaskId, CompletedOn, CompletedOnMeterReading, InspectionPassed, IsComplete, MonitoringPointReadingValue, Notes) VALUES(?,?,?,?,?,?,?)";

            /// <summary>
            ///      Used in the SaveWorkTaskOfflineState method to check for a task offline state;
            ///      if one does not exist we INSERT ELSE UPDATE the task offline state.
            /// </summary>
            public const string SqlWorkTaskOfflineStateExists = @"SELECT EXISTS(SELECT 1 FROM WorkTasksOfflineState WT WHERE (WT.WorkTaskId = ?))";
        }
        /// <summary>
        /// Bundles the inputs that SaveTaskStatus turns into a change log entry.
        /// </summary>
        private class SaveTaskActionParameters
        {
            public BarcodeInputMethodType? BarcodeInputMethod { get; set; }
            public ChangeType ChangeType { get; set; }
            public string GpsPositionWellKnownText { get; set; }
            public int? PreconfiguredReasonId { get; set; }
            public string Reason { get; set; }
            public int? WorkOrderId { get; set; }
            /// <summary>
            /// WorkTaskId is copied to the entry's TaskId. WorkOrderId must be set, because
            /// SaveTaskStatus reads its Value.
            /// </summary>
            public int WorkTaskId { get; internal set; }
        }
        private WorkTask FetchWorkTaskById(IDbConnection connection, int id)
        {
            var sqlResult = _sqlBuilder.CreateSelectStatementById(id);
            // Returns null when no row matches, and counts are loaded only for a task that is
            // found.
            var workTask = connection.Query<WorkTask>(sqlResult.Statement, sqlResult.Parameters).FirstOrDefault();
            if (workTask != null)
            {
                LoadTaskState(connection, workTask);
            }
            return workTask;
        }

        private void InvalidateCache(List<WorkTask> tasks)
        {
            if (tasks.Count > 0)
            {
                // Each task's ParentId is its work order id, and duplicates are removed so each
                // cached list is dropped once. For tasks under work orders 5, 5 and 9, only the
                // keys for 5 and 9 are removed.
                int[] workOrderIds = tasks.Select(x => x.ParentId.Value).ToList().Distinct().ToArray();
                foreach (var id in workOrderIds)
                {
                    _cache.WorkTasks.Remove(_cache.WorkTasks.ResolveKey(id));
                }
            }
        }
        /// <summary>
        /// Sub-task and follow-up counts apply only to main tasks. They count rows in the same work
        /// order with the same AssetTaskId and a non-null SubTaskId or FollowUpTaskId. Every task
        /// gets a spares count from the WorkTaskSpares rows whose ParentId is the task's Id.
        /// </summary>
        private void LoadTaskState(IDbConnection connection, WorkTask task)
        {          
            // if main task then fetch sub task count
            if (task.IsMainTask)
            {
                task.SubTaskCount = connection.ExecuteScalar<int>(SqlConstants.SqlFetchSubTaskCount, task.ParentId, task.AssetTaskId);
                task.FollowupTaskCount = connection.ExecuteScalar<int>(SqlConstants.SqlFetchFollowUpTaskCount, task.ParentId, task.AssetTaskId);
            }
            // fetch spares count
            task.SparesCount = connection.ExecuteScalar<int>(SqlConstants.SqlFetchSparesCount, task.Id);
        }
        private void RaiseWorkTasksUpdatedEvent(List<WorkTask> tasks, bool updateFromServer = false)
        {
            // The cache is cleared before the event is published, so handlers that fetch again get
            // fresh rows.
            InvalidateCache(tasks);

            Mxp.Messenger.Publish(new WorkTasksUpdatedEvent(this, new CollectionUpdatedEventArgs<WorkTask>(tasks, updateFromServer)));
        }
        /// <summary>
        ///     Saves the base work task.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="task">The task.</param>
        /// <param name="newTask">if set to <c>true</c> [new task].</param>
        private void SaveBaseTask(IDbConnection connection, WorkTask task, bool newTask)
        {
            if (newTask)
            {
                var sql = _sqlBuilder.CreateInsertStatement(task);
                connection.Execute(sql.Statement, sql.Parameters);
                // After the insert, the new auto-increment key is read back into the task so
                // callers see its Id.
                task.Id = connection.GetAutoIncrementPrimaryKey("WorkTasks");
                return;
            }

            var sqlResult = _sqlBuilder.CreateUpdateStatement(task);
            connection.Execute(sqlResult.Statement, sqlResult.Parameters);
        }

        private void SaveTaskStatus(IDbConnection connection, SaveTaskActionParameters saveParameters, Notification results)
        {
            Mxp.Logger.Debug("Work Tasks Repository: SaveTaskStatus: WorkTaskId = {0} - Started", saveParameters.WorkTaskId);

            // A fresh SnapshotId and the current SystemTime are stamped on each entry, and the
            // reason, preconfigured reason and barcode input method are carried with it.
            var changeLogEntry = new WorkOrderChangeLogEntry(saveParameters.WorkOrderId.Value, saveParameters.ChangeType, SystemTime.Now(),  null, Guid.NewGuid(), saveParameters.GpsPositionWellKnownText)
            {
                TaskId = saveParameters.WorkTaskId,
                PreconfiguredReasonId = saveParameters.PreconfiguredReasonId,
                ChangeReason = saveParameters.Reason,
                BarcodeInputMethod = saveParameters.BarcodeInputMethod
            };

            // The change log entry is the only write made here, and the change log repository
            // reports its outcome into results.
            _changeLogRepository.SaveWorkOrderChangeLogEntry(connection, changeLogEntry, results);
            Mxp.Logger.Debug("Work Tasks Repository: SaveTaskStatus: WorkTaskId = {0} - Completed", saveParameters.WorkTaskId);
        }

        /// <summary>
        ///      Saves the work task offline state.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="task">The task.</param>
        private void SaveWorkTaskOfflineState(IDbConnection connection, WorkTask task, Notification results)
        {
            // INSERT OR UPDATE the WorkTasksOfflineState
            if (!connection.ExecuteScalar<bool>(SqlConstants.SqlWorkTaskOfflineStateExists, task.Id))
            {
                // No row exists yet for this task, so one is inserted with the task id first,
                // matching the INSERT column list.
                connection.Execute(SqlConstants.SqlInsertWorkTasksOfflineState,
                    task.Id,
                    task.CompletedOn,
                    task.CompletedOnMeterReading,
                    task.InspectionPassed,
                    task.IsComplete,
                    task.MonitoringPointReadingValue,
                    task.Notes);
            }
            else
            {
                // The six values are passed first and the task id last, matching the placeholder
                // order of the SET and WHERE clauses.
                connection.Execute(SqlConstants.SqlUpdateWorkTasksOfflineState,
                    task.CompletedOn,
                    task.CompletedOnMeterReading,
                    task.InspectionPassed,
                    task.IsComplete,
                    task.MonitoringPointReadingValue,
                    task.Notes,
                    task.Id);
            }

            // Each offline save appends a SaveTask entry with a new SnapshotId. ConfirmUpload
            // relies on these distinct snapshots to tell whether later edits are still waiting.
            var changeLogEntry = new WorkOrderChangeLogEntry()
            {
                WorkOrderId = task.ParentId.Value,
                Change = ChangeType.SaveTask,
                ChangeDate = SystemTime.Now(),                 
                TaskId = task.Id, 
                SnapshotId = Guid.NewGuid()
            };
            _changeLogRepository.SaveWorkOrderChangeLogEntry(connection, changeLogEntry, results);
        }

        #endregion Private Methods

        #region State
        /// <summary>
        /// Holds a task list per work order, keyed through ResolveKey. After writes, entries are
        /// removed instead of updated.
        /// </summary>
        private readonly IOfflineCache _cache;
        private readonly IChangeLogRepository _changeLogRepository;
        private readonly IWorkOrderErrorsRepository _errorsRepository;
        /// <summary>
        /// Created for each repository instance instead of injected. It builds the task select,
        /// insert and update statements.
        /// </summary>
        private readonly WorkTasksSqlBuilder _sqlBuilder = new WorkTasksSqlBuilder();
        private readonly IWorkTasksHelper _workTasksHelper;
        #endregion State
    }
}
