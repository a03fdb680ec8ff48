/*
 * Builds the SQLite statements for work tasks on SqlBuilderBase. Inserts and updates send a
 * WorkTask, the WorkTasks table name and a static ignore set to the base builders. Selects wrap a
 * WHERE fragment in CreateSelectStatement, which overlays completion, inspection, reading and
 * notes values from the offline-state table onto the stored task and adds work order data and an
 * error count. Unlike the spare and labour builders, the select filters here use "?" placeholders
 * whose values travel as arguments in the SqlBuilderResult.
 */
using VelnoVel.Mobile.WorkManager.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoVel.Mobile.WorkManager.Repositories.Builders
{
    /// <summary>
    /// Work Tasks SQL Builder
    /// </summary>
    public class WorkTasksSqlBuilder : SqlBuilderBase
    {
        #region Private Fields

        /// <summary>
        /// Columns to ignore on insert  - ONLY direct insert, not state
        /// </summary>
        private static readonly HashSet<string> _workTaskInsertIgnoreProperties = new HashSet<string>
        {
            nameof(WorkTask.Id),
            nameof(WorkTask.ServerWorkOrderId),
            nameof(WorkTask.IsFollowUpTask),
            nameof(WorkTask.IsSubTask),
            nameof(WorkTask.WorkOrderCode),
            nameof(WorkTask.PendingDeletion),
            nameof(WorkTask.ErrorCount)
        };

        /// <summary>
        /// Columns to ignore on update  - ONLY direct update, not state
        /// </summary>
        private static readonly HashSet<string> _workTaskUpdateIgnoreProperties = new HashSet<string>
        {
            nameof(WorkTask.Id),
            nameof(WorkTask.ServerId),
            nameof(WorkTask.ServerWorkOrderId),
            nameof(WorkTask.ParentId),
            nameof(WorkTask.UserProfileConnectionId),
            nameof(WorkTask.IsFollowUpTask),
            nameof(WorkTask.IsSubTask),
            nameof(WorkTask.WorkOrderCode),
            nameof(WorkTask.PendingDeletion),
            nameof(WorkTask.ErrorCount)
        };

        #endregion      

        #region Public Methods

        /// <summary>
        /// Create work tasks select SQL based on provided where clause
        /// </summary>
        /// <param name="whereClause">Where clause</param>
        /// <returns>Work Task Select SQL</returns>
        private string CreateSelectStatement(string whereClause)
        {

            // The SELECT below supplies these properties from the work order, the offline state or
            // constants, so they stay out of the generated WT list.
            var ignoreColumns = new List<string>
            {
                nameof(WorkTask.IsFollowUpTask),
                nameof(WorkTask.IsSubTask),
                nameof(WorkTask.WorkOrderCode),
                nameof(WorkTask.ServerWorkOrderId),
                nameof(WorkTask.CompletedOn),
                nameof(WorkTask.CompletedOnMeterReading),
                nameof(WorkTask.InspectionPassed),
                nameof(WorkTask.IsComplete),
                nameof(WorkTask.MonitoringPointReadingValue),
                nameof(WorkTask.PendingDeletion),
                nameof(WorkTask.ErrorCount),
                nameof(WorkTask.Notes)
            };

            // Emits " WT.<Name>," plus a line break for each remaining property, so the fixed
            // columns follow the trailing comma directly.
            var columns = GetPropertiesForSQLite<WorkTask>(true)
            .Where(x => !ignoreColumns.Contains(x.Name))
            .Aggregate(string.Empty, (current, property) => current + $" WT.{property.Name},\r\n");

            // A task's ParentId holds its work order Id, which is how it joins WorkOrders, and the
            // inner join drops tasks without a local work order. A WorkTasksOfflineState row, when
            // present, replaces all six overlaid fields; stored IsComplete 0 with offline 1 reads
            // as 1. ErrorCount counts errors matching the connection, work order and task.
            return $@"
                SELECT
                    {columns.TrimEnd(',')}
                    W.ServerId as ServerWorkOrderId,
                    W.Code as WorkOrderCode,
                    W.ServerId as ServerWorkOrderId,
                    CASE WHEN WTOS.WorkTaskId NOT NULL THEN WTOS.CompletedOn ELSE WT.CompletedOn END as CompletedOn,
                    CASE WHEN WTOS.WorkTaskId NOT NULL THEN WTOS.CompletedOnMeterReading ELSE WT.CompletedOnMeterReading END as CompletedOnMeterReading,
                    CASE WHEN WTOS.WorkTaskId NOT NULL THEN WTOS.InspectionPassed ELSE WT.InspectionPassed END as InspectionPassed,
                    CASE WHEN WTOS.WorkTaskId NOT NULL THEN WTOS.IsComplete ELSE WT.IsComplete END as IsComplete,
                    CASE WHEN WTOS.WorkTaskId NOT NULL THEN WTOS.MonitoringPointReadingValue ELSE WT.MonitoringPointReadingValue END as MonitoringPointReadingValue,
                    CASE WHEN WTOS.WorkTaskId NOT NULL THEN WTOS.Notes ELSE WT.Notes END as Notes,
                    0 as PendingDeletion,
                    (SELECT COUNT(WorkOrderId) FROM WorkOrderErrors WE WHERE (WE.UserProfileConnectionId = W.UserProfileConnectionId) AND (WE.WorkOrderId = W.Id) AND (WE.WorkTaskId = WT.Id)) as ErrorCount
                FROM 
                    WorkTasks WT    
                        LEFT JOIN WorkTasksOfflineState WTOS ON (WTOS.WorkTaskId = WT.Id)
                        JOIN WorkOrders W ON (W.Id = WT.ParentId)
                WHERE 
                    {whereClause}";
        }


        /// <summary>
        /// The insert ignore set drops Id and the computed WorkOrderCode, ServerWorkOrderId,
        /// IsFollowUpTask, IsSubTask, PendingDeletion and ErrorCount.
        /// </summary>
        public SqlBuilderResult CreateInsertStatement(WorkTask task) =>
            BuildInsertStatement(task, "WorkTasks", _workTaskInsertIgnoreProperties);

        /// <summary>
        /// Create the insert statements.
        /// </summary>
        /// <param name="tasks">The tasks.</param>
        /// <returns></returns>
        public List<SqlBuilderResult> CreateInsertStatements(List<WorkTask> tasks) =>
            BuildInsertStatements(tasks, "WorkTasks", _workTaskInsertIgnoreProperties);

        /// <summary>
        /// The single "?" in the clause is bound to id, the one argument given to SqlBuilderResult.
        /// </summary>
        public SqlBuilderResult CreateSelectStatementById(long id)
        {
            var whereClause = $"(WT.Id = ?)";
            return new SqlBuilderResult(CreateSelectStatement(whereClause), id);
        }

        /// <summary>
        /// Placeholders are positional, so currentUserConnectionId must precede serverTaskId to
        /// match the order of the "?" marks.
        /// </summary>
        public SqlBuilderResult CreateSelectStatementByServerWorkTaskId(int currentUserConnectionId,
            long serverTaskId)
        {
            var whereClause = $"(WT.UserProfileConnectionId = ?) AND (WT.ServerId = ?)";
            return new SqlBuilderResult(CreateSelectStatement(whereClause), currentUserConnectionId, serverTaskId);
        }

        /// <summary>
        /// Updates one task by its local Id. The update ignore set also lists ServerId, ParentId
        /// and UserProfileConnectionId, the task's identity and work order link.
        /// </summary>
        public SqlBuilderResult CreateUpdateStatement(WorkTask task)
        {
            var whereClause = $"(Id = {task.Id})";
            return BuildUpdateStatement(task, "WorkTasks", whereClause,
                _workTaskUpdateIgnoreProperties);
        }

        /// <summary>
        /// Create update statements.
        /// </summary>
        /// <param name="tasks">The tasks.</param>
        /// <returns></returns>
        public List<SqlBuilderResult> CreateUpdateStatementsByMobileId(List<WorkTask> tasks) =>
            BuildUpdateStatements(tasks, "WorkTasks",
                    task => $"(UserProfileConnectionId = {task.UserProfileConnectionId}) AND (ServerId = {task.ServerId})",
                    _workTaskUpdateIgnoreProperties);

        /// <summary>
        /// Creates a SQL statement for querying work tasks
        /// </summary>
        /// <param name="workOrderId"></param>
        /// <returns></returns>
        public SqlBuilderResult CreateWorkTasksSelectSqlByWorkOrderId(int workOrderId)
        {
            // Tasks belong to a work order through ParentId, so this selects all tasks of that
            // work order, with workOrderId bound to the "?".
            var whereClause = "(WT.ParentId = ?)";
            return new SqlBuilderResult(CreateSelectStatement(whereClause), workOrderId);
        }

        #endregion
    }
}
