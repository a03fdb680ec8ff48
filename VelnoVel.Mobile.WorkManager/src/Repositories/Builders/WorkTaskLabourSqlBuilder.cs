/*
 * Builds the SQLite statements for labour records on work tasks, on top of SqlBuilderBase. Inserts
 * and updates pass a WorkTaskLabour, the WorkTaskLabour table name and one of two static ignore
 * sets to the base builders. The ignore sets name the join-derived and computed properties. Each
 * select variant differs only in its WHERE text, which it hands to CreateWorkTaskLabourSelectSql.
 * That method merges the stored labour columns with values from the offline-state table, staff and
 * server ids from joined tables, and an error count, and the result is wrapped in a
 * SqlBuilderResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Repositories.Builders
{
    /// <summary>
    /// Work Task Labour SQL Builder
    /// </summary>
    public class WorkTaskLabourSqlBuilder : SqlBuilderBase
    {
        #region Private Fields

        /// <summary>
        /// The ignore insert properties
        /// </summary>
        private static readonly HashSet<string> _insertIgnoredProperties = new HashSet<string>
        {
            nameof(WorkTaskLabour.Id),
            nameof(WorkTaskLabour.PendingDeletion),
            nameof(WorkTaskLabour.ErrorCount),
            nameof(WorkTaskLabour.MyStaffMember),
            nameof(WorkTaskLabour.ServerWorkOrderId),
            nameof(WorkTaskLabour.ParentServerId),
            nameof(WorkTaskLabour.ServerStaffMemberId),
            nameof(WorkTaskLabour.StaffMemberFirstName),
            nameof(WorkTaskLabour.StaffMemberLastName)
        };

        /// <summary>
        /// The ignore update properties
        /// </summary>
        private static readonly HashSet<string> _updateIgnoredProperties = new HashSet<string>
        {
            nameof(WorkTaskLabour.PendingDeletion),
            nameof(WorkTaskLabour.UserProfileConnectionId),
            nameof(WorkTaskLabour.Id),
            nameof(WorkTaskLabour.WorkOrderId),
            nameof(WorkTaskLabour.ErrorCount),
            nameof(WorkTaskLabour.MyStaffMember),
            nameof(WorkTaskLabour.ServerWorkOrderId),
            nameof(WorkTaskLabour.ParentServerId),
            nameof(WorkTaskLabour.ServerStaffMemberId),
            nameof(WorkTaskLabour.StaffMemberFirstName),
            nameof(WorkTaskLabour.StaffMemberLastName)
        };
        #endregion

        #region Public Methods

        /// <summary>
        /// Inserts one labour row. The insert ignore set drops Id, the join-derived server ids,
        /// staff names and MyStaffMember, and the computed PendingDeletion and ErrorCount.
        /// </summary>
        public SqlBuilderResult CreateInsertStatement(WorkTaskLabour workTaskLabour)
        {
            return BuildInsertStatement(workTaskLabour, "WorkTaskLabour", _insertIgnoredProperties);
        }

        /// <summary>
        /// Creates the insert statements.
        /// </summary>
        /// <param name="workTaskLabour">The work task labour.</param>
        /// <returns></returns>
        public List<SqlBuilderResult> CreateInsertStatements(List<WorkTaskLabour> workTaskLabour)
        {
            // Batch form using the same table name and insert ignore set as the single insert, so
            // both paths name the same columns.
            return BuildInsertStatements(workTaskLabour, "WorkTaskLabour", _insertIgnoredProperties);
        }

        /// <summary>
        /// Selects the labour record whose local Id matches, through the shared select SQL.
        /// </summary>
        public SqlBuilderResult CreateSelectStatementById(int userProfileConnectionId, int id)
        {
            // For id 42 the fragment becomes " (WTL.Id = 42)", placed after WHERE.
            var whereClause = $" (WTL.Id = {id})";
            return new SqlBuilderResult(CreateWorkTaskLabourSelectSql(whereClause));
        }

        /// <summary>
        /// Finds the local labour row for a server-side labour id, limited to the given user
        /// profile connection.
        /// </summary>
        public SqlBuilderResult CreateSelectStatementByServerWorkTaskLabour(int userProfileConnectionId,
            long serverWorkTaskLabourId)
        {
            // With connection 3 and server id 900 this reads "(WTL.UserProfileConnectionId = 3)
            // AND (WTL.ServerId = 900)". The values are formatted into the SQL text, not bound as
            // parameters.
            var whereClause =
                $@"(WTL.UserProfileConnectionId = {userProfileConnectionId}) AND (WTL.ServerId = {serverWorkTaskLabourId})";
            return new SqlBuilderResult(CreateWorkTaskLabourSelectSql(whereClause));
        }

        /// <summary>
        /// Selects every labour row of a work order by WTL.WorkOrderId.
        /// </summary>
        public SqlBuilderResult CreateSelectStatementByWorkOrder(int workOrderId)
        {
            var whereClause = $@"(WTL.WorkOrderId = {workOrderId})";
            return new SqlBuilderResult(CreateWorkTaskLabourSelectSql(whereClause));
        }

        /// <summary>
        /// ParentId links a labour row to its work task, the same column the select joins WorkTasks
        /// on.
        /// </summary>
        public SqlBuilderResult CreateSelectStatementByWorkTask(int userProfileConnectionId, int workTaskId)
        {
            var whereClause =
                $@"(WTL.UserProfileConnectionId = {userProfileConnectionId}) AND (WTL.ParentId = {workTaskId})";
            return new SqlBuilderResult(CreateWorkTaskLabourSelectSql(whereClause));
        }

        /// <summary>
        /// Updates one labour row matched on its local Id. The update ignore set also lists
        /// UserProfileConnectionId and WorkOrderId, the row's ownership and work order link.
        /// </summary>
        public SqlBuilderResult CreateUpdateStatementByMobileId(WorkTaskLabour workTaskLabour)
        {
            var whereClause = $@"Id = {workTaskLabour.Id}";
            return BuildUpdateStatement(workTaskLabour, "WorkTaskLabour", whereClause,
                _updateIgnoredProperties);
        }

        /// <summary>
        /// Creates the update statements by mobile ID.
        /// </summary>
        /// <param name="workTaskLabours">The work task labours.</param>
        /// <returns></returns>
        public List<SqlBuilderResult> CreateUpdateStatementsByMobileId(List<WorkTaskLabour> workTaskLabours)
        {
            // Each labour supplies its own WHERE through the lambda, matching on both connection
            // and local Id. For example, connection 3 and Id 17 give "(UserProfileConnectionId =
            // 3) AND (Id = 17)".
            return BuildUpdateStatements(workTaskLabours, "WorkTaskLabour",
                    labour => $@"(UserProfileConnectionId = {labour.UserProfileConnectionId}) AND (Id = {labour.Id})", _updateIgnoredProperties);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Wraps the labour SELECT around a caller-supplied WHERE fragment inserted verbatim. The
        /// fragment must therefore use this query's aliases such as WTL, WTLOS or W.
        /// </summary>
        private string CreateWorkTaskLabourSelectSql(string whereClause)
        {
            // Each of these properties is supplied by the hand-written part of the SELECT below,
            // from joins, offline-state overlays or constants, so it is kept out of the generated
            // WTL list.
            var customColumns = new List<string>
            {
                nameof(WorkTaskLabour.WorkTaskLabourId),
                nameof(WorkTaskLabour.StaffMemberId),
                nameof(WorkTaskLabour.StaffMemberFirstName),
                nameof(WorkTaskLabour.StaffMemberLastName),
                nameof(WorkTaskLabour.PerformedOn),
                nameof(WorkTaskLabour.EstimatedDurationInMinutes),
                nameof(WorkTaskLabour.NormalTime),
                nameof(WorkTaskLabour.Overtime1),
                nameof(WorkTaskLabour.Overtime2),
                nameof(WorkTaskLabour.Overtime3),
                nameof(WorkTaskLabour.PendingDeletion),
                nameof(WorkTaskLabour.ErrorCount),
                nameof(WorkTaskLabour.MyStaffMember),
                nameof(WorkTaskLabour.ServerStaffMemberId),
                nameof(WorkTaskLabour.ServerWorkOrderId),
                nameof(WorkTaskLabour.ParentServerId)
            };

            // Every remaining property becomes " WTL.<Name>," plus a line break, e.g. " WTL.Id,".
            // Because each entry ends in a comma, the hand-written columns follow the generated
            // list directly.
            var columns = GetPropertiesForSQLite<WorkTaskLabour>(true)
            .Where(x => !customColumns.Contains(x.Name))
            .Aggregate(string.Empty, (current, property) => current + $" WTL.{property.Name},\r\n");

            // When a WorkTaskLabourOfflineState row joins, its timing fields replace the stored
            // ones; for example, stored NormalTime 30 and offline 45 yields 45. Staff fields
            // switch on WTLOS.StaffMemberId instead, so an offline row with a null staff member
            // still shows the stored staff. PendingDeletion is fixed at 0. ErrorCount counts
            // errors for this labour within its connection and work order. The inner join to
            // WorkOrders drops labour rows whose work order is absent locally.
            return $@"
                SELECT
                    {columns.TrimEnd(',')}         
                    W.ServerId as ServerWorkOrderId,        
                    WT.ServerId as ParentServerId,                       
                    CASE WHEN WTLOS.StaffMemberId NOT NULL THEN WTLOS.StaffMemberId ELSE WTL.StaffMemberId END as StaffMemberId,
                    CASE WHEN WTLOS.StaffMemberId NOT NULL THEN STOS.ServerId -- NOTE THE WTLOS can exist, with StaffMemberId = NULL - then look at online state
                         ELSE ST.ServerId 
                    END as ServerStaffMemberId,
                    CASE WHEN WTLOS.StaffMemberId NOT NULL THEN STOS.FirstName -- NOTE THE WTLOS can exist, with StaffMemberId = NULL - then look at online state
                         ELSE ST.FirstName 
                    END as StaffMemberFirstName,
                    CASE WHEN WTLOS.StaffMemberId NOT NULL THEN STOS.LastName 
                         ELSE ST.LastName 
                    END as StaffMemberLastName,
                    CASE WHEN WTLOS.WorkTaskLabourId NOT NULL THEN WTLOS.PerformedOn ELSE WTL.PerformedOn END as PerformedOn,
                    CASE WHEN WTLOS.WorkTaskLabourId NOT NULL THEN WTLOS.EstimatedDurationInMinutes ELSE WTL.EstimatedDurationInMinutes END as EstimatedDurationInMinutes,
                    CASE WHEN WTLOS.WorkTaskLabourId NOT NULL THEN WTLOS.NormalTime ELSE WTL.NormalTime END as NormalTime,
                    CASE WHEN WTLOS.WorkTaskLabourId NOT NULL THEN WTLOS.Overtime1 ELSE WTL.Overtime1 END as Overtime1,
                    CASE WHEN WTLOS.WorkTaskLabourId NOT NULL THEN WTLOS.Overtime2 ELSE WTL.Overtime2 END as Overtime2,
                    CASE WHEN WTLOS.WorkTaskLabourId NOT NULL THEN WTLOS.Overtime3 ELSE WTL.Overtime3 END as Overtime3,
                    0 AS PendingDeletion,
                    (SELECT COUNT(WorkOrderId) FROM WorkOrderErrors WE WHERE (WE.UserProfileConnectionId = WTL.UserProfileConnectionId) AND (WE.WorkOrderId = WTL.WorkOrderId) AND (WE.WorkTaskLabourId = WTL.Id)) as ErrorCount
                FROM 
                    WorkTaskLabour WTL    
                        LEFT JOIN WorkTaskLabourOfflineState WTLOS ON (WTLOS.WorkTaskLabourId = WTL.Id)
                        LEFT JOIN StaffMembers ST ON ST.Id = WTL.StaffMemberId
                        LEFT JOIN StaffMembers STOS ON STOS.Id = WTLOS.StaffMemberId 
                        LEFT JOIN WorkTasks WT ON WT.Id = WTL.ParentId 
                        JOIN WorkOrders W ON W.Id = WTL.WorkOrderId
                WHERE 
                    {whereClause}";
        }

        #endregion
    }
}
