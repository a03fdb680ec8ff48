/*
 * Builds the SQL for reading and writing WorkOrderDowntimes rows. Writes go through the base
 * builders with ignore sets that keep joined or computed fields off the table, and updates also
 * keep ParentId and UserProfileConnectionId fixed. Reads share one SELECT that returns the stored
 * columns plus joined values: the parent work order's server id, offline edits when present, the
 * time-loss reason, a pending-deletion flag and an error count. The public select methods differ
 * only in WHERE text, whose '?' placeholders they bind in order.
 */
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Linq;

namespace VelnoVel.Mobile.WorkManager.Repositories.Builders
{
    public class WorkOrderDowntimesSqlBuilder : SqlBuilderBase
    {
        /// <summary>
        /// Names that the SELECT fills from joins or computations, plus Id, which inserts do not
        /// write.
        /// </summary>
        private static readonly HashSet<string> _workOrderDowntimeInsertIgnoreProperties = new HashSet<string>()
        {
            "Id",
            "PendingDeletion",
            "ErrorCount",
            "ParentServerId",
            "TimeLossReasonServerId",
            "TimeLossReasonCode",
            "TimeLossReasonDescription",
        };

        /// <summary>
        /// Adds ParentId and UserProfileConnectionId to the insert set, so an update cannot move a
        /// downtime to another work order or connection.
        /// </summary>
        private static readonly HashSet<string> _workOrderDowntimeUpdateIgnoreProperties = new HashSet<string>()
        {
            "Id", 
            "ParentId",
            "UserProfileConnectionId",
            "PendingDeletion",
            "ErrorCount",
            "ParentServerId",
            "TimeLossReasonServerId",
            "TimeLossReasonCode",
            "TimeLossReasonDescription",
        };

        public SqlBuilderResult CreateInsertStatement(WorkOrderDowntime workOrderDowntime)
        {
            return BuildInsertStatement(workOrderDowntime, "WorkOrderDowntimes", _workOrderDowntimeInsertIgnoreProperties);
        }

        public List<SqlBuilderResult> CreateInsertStatements(List<WorkOrderDowntime> workOrderDowntimes)
        {
            return BuildInsertStatements(workOrderDowntimes, "WorkOrderDowntimes", _workOrderDowntimeInsertIgnoreProperties);
        }

        public SqlBuilderResult CreateUpdateStatement(WorkOrderDowntime workOrderDowntime)
        {
            // Id is inlined into the WHERE text instead of being bound.
            var where = $"(Id = {workOrderDowntime.Id})";
            return BuildUpdateStatement(workOrderDowntime, "WorkOrderDowntimes", where, _workOrderDowntimeUpdateIgnoreProperties);
        }

        public List<SqlBuilderResult> CreateUpdateStatementsByMobileId(List<WorkOrderDowntime> workOrderDowntimes)
        {
            // Matches rows by connection and server id instead of local Id, with both values
            // inlined.
            string whereCallback(WorkOrderDowntime workOrderDowntime) => $"(UserProfileConnectionId = {workOrderDowntime.UserProfileConnectionId}) AND (ServerId = {workOrderDowntime.ServerId})";

            return BuildUpdateStatements(workOrderDowntimes, "WorkOrderDowntimes", whereCallback, _workOrderDowntimeUpdateIgnoreProperties);
        }

        public SqlBuilderResult CreateSelectStatementById(long id)
        {
            const string whereClause = "(WOD.Id = ?)";

            // The single '?' in the WHERE text binds to id.
            return new SqlBuilderResult(CreateSelectStatement(whereClause), id);
        }

        public SqlBuilderResult CreateSelectStatementByServerWorkOrderDowntimeId(int currentUserConnectionId, long serverDowntimeId)
        {
            const string whereClause = "(WOD.UserProfileConnectionId = ?) AND (WOD.ServerId = ?)";

            // Parameters bind in placeholder order, connection id first and then server id.
            return new SqlBuilderResult(CreateSelectStatement(whereClause), currentUserConnectionId, serverDowntimeId);
        }

        public SqlBuilderResult CreateWorkOrderDowntimesSelectSqlByWorkOrderId(int workOrderId)
        {
            const string whereClause = "(WOD.ParentId = ?)";

            return new SqlBuilderResult(CreateSelectStatement(whereClause), workOrderId);
        }

        /// <summary>
        /// Returns the full SELECT text for a WHERE condition, and callers bind any '?' in it.
        /// Columns named in ignoreColumns are not read straight from WOD; most of them are produced
        /// by the computed expressions further down.
        /// </summary>
        private string CreateSelectStatement(string whereClause)
        {
            var ignoreColumns = new List<string>()
            {
                "PendingDeletion",
                "ErrorCount",
                "Notes",
                "TimeLossReasonId",
                "TimeLossReasonCode",
                "TimeLossReasonDescription",
                "TimeLossReasonServerId",
                "DownFrom",
                "DownTo",
                "Duration",
                "WorkOrderDowntimeId",
                "ParentServerId"
            };
            
            var properties = GetPropertiesForSQLite<WorkOrderDowntime>();
            // Each entry is " WOD.Name,\r\n". Because the text ends in a line break, TrimEnd(',')
            // leaves the final comma in place, and that comma separates these columns from
            // W.ServerId.
            var builder = properties.Where(x => ignoreColumns.Contains(x.Name) == false)
                .Aggregate(string.Empty, (current, property) => current + " WOD." + property.Name + ",\r\n");

            // How Notes, TimeLossReasons, DownFrom, DownTo and Duration options are retrieved for WorkOrderDowntimes:
            // - If we have a WorkOrderDowntimeOfflineState record, that means there are offline modifications to the WorkOrderDowntime that haven't been synced to the server yet.
            //   So we show those (modified) values from WorkOrderDowntimesOfflineState table.
            // - If no WorkOrderDowntimeOfflineState record exists, then we show the original data from the WorkOrderDowntimes table.

            var result = $@"
                SELECT
                    {builder.TrimEnd(',')}
                    W.ServerId as ParentServerId,
                    CASE WHEN WODOS.WorkOrderDowntimeId NOT NULL THEN TLROS.Id ELSE TLR.Id END as TimeLossReasonId,
                    CASE WHEN WODOS.WorkOrderDowntimeId NOT NULL THEN TLROS.ServerId ELSE TLR.ServerId END as TimeLossReasonServerId,
                    CASE WHEN WODOS.WorkOrderDowntimeId NOT NULL THEN TLROS.Code ELSE TLR.Code END as TimeLossReasonCode,
                    CASE WHEN WODOS.WorkOrderDowntimeId NOT NULL THEN TLROS.Description ELSE TLR.Description END as TimeLossReasonDescription,

                    CASE WHEN WODOS.WorkOrderDowntimeId NOT NULL THEN WODOS.DownFrom ELSE WOD.DownFrom END as DownFrom,
                    CASE WHEN WODOS.WorkOrderDowntimeId NOT NULL THEN WODOS.DownTo ELSE WOD.DownTo END as DownTo,
                    CASE WHEN WODOS.WorkOrderDowntimeId NOT NULL THEN WODOS.Duration ELSE WOD.Duration END as Duration,
                    CASE WHEN WODOS.WorkOrderDowntimeId NOT NULL THEN WODOS.Notes ELSE WOD.Notes END as Notes,
                   
                    CASE WHEN WCL.Id NOT NULL THEN 1 ELSE 0 END as PendingDeletion,
                    (SELECT COUNT(WorkOrderId) FROM WorkOrderErrors WE WHERE (WE.UserProfileConnectionId = W.UserProfileConnectionId) AND (WE.WorkOrderId = W.Id) AND (WE.WorkOrderDowntimeId = WOD.Id)) as ErrorCount
                FROM 
                    WorkOrderDowntimes WOD    
                        LEFT JOIN WorkOrderDowntimesOfflineState WODOS ON (WODOS.WorkOrderDowntimeId = WOD.Id)
                        JOIN WorkOrders W ON (W.Id = WOD.ParentId)
                        LEFT JOIN TimeLossReasons TLROS ON (TLROS.Id = WODOS.TimeLossReasonId)
                        LEFT JOIN TimeLossReasons TLR ON (TLR.Id = WOD.TimeLossReasonId)
                        LEFT JOIN WorkOrderChangeLog WCL ON ((WCL.WorkOrderDowntimeId = WOD.Id) AND (WCL.Change = {(int)ChangeType.DeleteWorkOrderDowntime}))
                WHERE 
                    {whereClause}";

            // Only downtimes whose ParentId matches a WorkOrders row come back, since that join is
            // inner while the others are left joins. PendingDeletion is 1 when the change log
            // holds a DeleteWorkOrderDowntime entry for the downtime, with the change type inlined
            // as an integer. ErrorCount counts errors matching the connection, work order and
            // downtime.
            return result;
        }
    }
}
