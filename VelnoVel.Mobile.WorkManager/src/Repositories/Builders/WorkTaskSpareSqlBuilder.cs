/*
 * Builds the SQLite statements for the WorkTaskSpares table on SqlBuilderBase. Inserts and updates
 * pass a WorkTaskSpare, the table name and a static ignore set to the base builders. The ignore
 * sets name the codes, descriptions and server ids that the select reads from joined tables.
 * Selects differ only in the WHERE fragment handed to CreateWorkTaskSpareSelectSql. That method
 * merges stored spare columns with quantity and price overrides from the offline-state table,
 * lookup data from work orders, tasks, suppliers, warehouses and units, an error count, and a
 * pending-deletion flag taken from the work order change log.
 */
using VelnoVel.Mobile.Core.Extensions;
using VelnoVel.Mobile.WorkManager.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoVel.Mobile.WorkManager.Repositories.Builders
{
    /// <summary>
    /// Work Task Spare SQL Builder
    /// </summary>
    public class WorkTaskSpareSqlBuilder : SqlBuilderBase
    {
        #region Private Fields

        /// <summary>
        /// The ignore insert properties
        /// </summary>
        private static readonly HashSet<string> _ignoreInsertProperties = new HashSet<string>
        {
            nameof(WorkTaskSpare.ErrorCount),
            nameof(WorkTaskSpare.WorkOrderCode),
            nameof(WorkTaskSpare.AssetTaskCode),
            nameof(WorkTaskSpare.AssetTaskDescription),
            nameof(WorkTaskSpare.WarehouseServerId),
            nameof(WorkTaskSpare.UnitServerId),
            nameof(WorkTaskSpare.SupplierServerId),
            nameof(WorkTaskSpare.WorkOrderServerId),
            nameof(WorkTaskSpare.ParentServerId),
            nameof(WorkTaskSpare.WarehouseCode),
            nameof(WorkTaskSpare.WarehouseDescription),
            nameof(WorkTaskSpare.SupplierCode),
            nameof(WorkTaskSpare.SupplierDescription),
            nameof(WorkTaskSpare.UnitCode),
            nameof(WorkTaskSpare.UnitDescription),
            nameof(WorkTaskSpare.PendingDeletion)
        };

        /// <summary>
        /// The ignore update properties
        /// </summary>
        private static readonly HashSet<string> _updateIgnoreProperties = new HashSet<string>
        {
            nameof(WorkTaskSpare.Id),
            nameof(WorkTaskSpare.UserProfileConnectionId),
            nameof(WorkTaskSpare.WorkOrderId),
            nameof(WorkTaskSpare.ErrorCount),
            nameof(WorkTaskSpare.WorkOrderCode),
            nameof(WorkTaskSpare.AssetTaskCode),
            nameof(WorkTaskSpare.AssetTaskDescription),
            nameof(WorkTaskSpare.WarehouseServerId),
            nameof(WorkTaskSpare.UnitServerId),
            nameof(WorkTaskSpare.SupplierServerId),
            nameof(WorkTaskSpare.WorkOrderServerId),
            nameof(WorkTaskSpare.WorkOrderServerId),
            nameof(WorkTaskSpare.ParentServerId),
            nameof(WorkTaskSpare.WarehouseCode),
            nameof(WorkTaskSpare.WarehouseDescription),
            nameof(WorkTaskSpare.SupplierCode),
            nameof(WorkTaskSpare.SupplierDescription),
            nameof(WorkTaskSpare.UnitCode),
            nameof(WorkTaskSpare.UnitDescription),
            nameof(WorkTaskSpare.PendingDeletion)
        };

        #endregion

        #region Public Methods

        /// <summary>
        /// Inserts one spare. The ignore set leaves out the join-derived codes, descriptions and
        /// server ids, plus ErrorCount and PendingDeletion, which the select computes.
        /// </summary>
        public SqlBuilderResult CreateInsertStatement(WorkTaskSpare workTaskSpare)
        {
            return BuildInsertStatement(workTaskSpare, "WorkTaskSpares", _ignoreInsertProperties);
        }

        /// <summary>
        /// Create work task spare insert statement
        /// </summary>
        /// <param name="workTaskSpares">Work Task Spares</param>
        public List<SqlBuilderResult> CreateInsertStatements(List<WorkTaskSpare> workTaskSpares)
        {
            // Batch insert with the same table name and ignore set as the single insert.
            return BuildInsertStatements(workTaskSpares, "WorkTaskSpares", _ignoreInsertProperties);
        }

        /// <summary>
        /// Selects a spare by its local Id; id 12 gives the fragment "WTS.Id = 12".
        /// </summary>
        public SqlBuilderResult CreateSelectStatementById(int id)
        {
            var whereClause = $"WTS.Id = {id}";
            return new SqlBuilderResult(CreateWorkTaskSpareSelectSql(whereClause));
        }

        /// <summary>
        /// Fetches several spares in one query by joining the ids with the core ToDelimitedString
        /// extension into an IN list.
        /// </summary>
        public SqlBuilderResult CreateSelectStatementByIds(List<int> ids)
        {
            var idList = ids.ToDelimitedString(",");
            return new SqlBuilderResult(CreateWorkTaskSpareSelectSql($"WTS.Id IN ({idList})"));
        }

        /// <summary>
        /// Filters on the joined work order's Id. Because the join requires W.Id = WTS.WorkOrderId,
        /// this matches the same spares as filtering on WTS.WorkOrderId.
        /// </summary>
        public SqlBuilderResult CreateSelectStatementByWorkOrderId(int workOrderId)
        {
            var whereClause = $@"(W.Id = {workOrderId})";
            return new SqlBuilderResult(CreateWorkTaskSpareSelectSql(whereClause));
        }

        /// <summary>
        /// Selects the spares of one work task; ParentId is also the column the select joins
        /// WorkTasks on.
        /// </summary>
        public SqlBuilderResult CreateSelectStatementByWorkTaskId(int workTaskId)
        {
            var whereClause = $@"WTS.ParentId = {workTaskId}";
            return new SqlBuilderResult(CreateWorkTaskSpareSelectSql(whereClause));
        }

        /// <summary>
        /// Updates one spare by its local Id. The update ignore set additionally lists Id,
        /// UserProfileConnectionId and WorkOrderId, the spare's identifying columns.
        /// </summary>
        public SqlBuilderResult CreateUpdateStatementByMobileId(WorkTaskSpare workTaskSpare)
        {
            var whereClause = $@"Id = {workTaskSpare.Id}";
            return BuildUpdateStatement(workTaskSpare, "WorkTaskSpares", whereClause, _updateIgnoreProperties);
        }

        /// <summary>
        /// Create work task spare update statement
        /// </summary>
        /// <param name="workTaskSpares">Work Task Spares</param>
        public List<SqlBuilderResult> CreateUpdateStatementsByMobileId(List<WorkTaskSpare> workTaskSpares)
        {
            // Each spare yields its own "Id = n" clause, so the batch matches on local Id just as
            // the single update does.
            return BuildUpdateStatements(workTaskSpares, "WorkTaskSpares",
                    spare => $@"Id = {spare.Id}", _updateIgnoreProperties);
        }

        /// <summary>
        /// Produces the spare SELECT around a verbatim WHERE fragment, which may refer to the
        /// aliases WTS, W, WTSOS, T, S, WH, U and WCL.
        /// </summary>
        private string CreateWorkTaskSpareSelectSql(string whereClause)
        {
            // Each property here comes from the hand-written part of the query instead of the
            // generated WTS list, including WorkOrderId, which is read from W.Id.
            var ignoreColumns = new List<string>
            {
                nameof(WorkTaskSpare.ErrorCount),
                nameof(WorkTaskSpare.WorkOrderId),
                nameof(WorkTaskSpare.WorkOrderCode),
                nameof(WorkTaskSpare.AssetTaskCode),
                nameof(WorkTaskSpare.AssetTaskDescription),
                nameof(WorkTaskSpare.WarehouseServerId),
                nameof(WorkTaskSpare.UnitServerId),
                nameof(WorkTaskSpare.SupplierServerId),
                nameof(WorkTaskSpare.WorkOrderServerId),
                nameof(WorkTaskSpare.QuantityRequired),
                nameof(WorkTaskSpare.QuantityUsed),
                nameof(WorkTaskSpare.QuantityApproved),
                nameof(WorkTaskSpare.UnitPrice),
                nameof(WorkTaskSpare.SupplierCode),
                nameof(WorkTaskSpare.SupplierDescription),
                nameof(WorkTaskSpare.WarehouseCode),
                nameof(WorkTaskSpare.WarehouseDescription),
                nameof(WorkTaskSpare.UnitCode),
                nameof(WorkTaskSpare.UnitDescription),
                nameof(WorkTaskSpare.ParentServerId),
                nameof(WorkTaskSpare.PendingDeletion)
            };
            // Each remaining property turns into " WTS.<Name>," and a line break, so the generated
            // list ends in a comma that the fixed columns continue.
            var columns = GetPropertiesForSQLite<WorkTaskSpare>(true)
                .Where(x => !ignoreColumns.Contains(x.Name))
                .Aggregate(string.Empty, (current, property) => current + $" WTS.{property.Name},\r\n");

            // QuantityRequired, QuantityUsed, QuantityApproved and UnitPrice come from
            // WorkTaskSparesOfflineState whenever that table has a row for the spare; stored
            // QuantityUsed 2 with offline 5 returns 5. Task, supplier, warehouse and unit data are
            // left joins, so a spare without them still returns, with nulls. The inner join to
            // WorkOrders drops spares whose work order is absent. PendingDeletion is 1 when the
            // change log holds a DeleteTaskSpare entry for the spare, else 0.
            return $@"
                SELECT
                    {columns.TrimEnd(',')}
                    W.ServerId as WorkOrderServerId,                               
                    W.Code as WorkOrderCode,
                    W.Id as WorkOrderId, 
                    T.ServerId as ParentServerId,
                    (SELECT COUNT(WorkOrderId) FROM WorkOrderErrors WE WHERE (WE.WorkTaskSpareId = WTS.Id)) AS ErrorCount,
                    T.AssetTaskCode,
                    T.AssetTaskDescription,
                    CASE WHEN WTSOS.WorkTaskSpareId NOT NULL THEN WTSOS.QuantityRequired ELSE WTS.QuantityRequired END as QuantityRequired,
                    CASE WHEN WTSOS.WorkTaskSpareId NOT NULL THEN WTSOS.QuantityUsed ELSE WTS.QuantityUsed END as QuantityUsed,
                    CASE WHEN WTSOS.WorkTaskSpareId NOT NULL THEN WTSOS.QuantityApproved ELSE WTS.QuantityApproved END as QuantityApproved,
                    CASE WHEN WTSOS.WorkTaskSpareId NOT NULL THEN WTSOS.UnitPrice ELSE WTS.UnitPrice END as UnitPrice,
                    S.Code as SupplierCode,
                    S.Description as SupplierDescription,
                    WH.Code as WarehouseCode,
                    WH.Description as WarehouseDescription,
                    WH.ServerId as WarehouseServerId,
                    S.ServerId as SupplierServerId,
                    U.Code as UnitCode,
                    U.Description as UnitDescription,
                    U.ServerId as UnitServerId,
                    CASE WHEN WCL.Id NOT NULL THEN 1 ELSE 0 END as PendingDeletion
                FROM 
                    WorkTaskSpares WTS
                        JOIN WorkOrders W ON (W.Id = WTS.WorkOrderId)                    
                            LEFT JOIN WorkTaskSparesOfflineState WTSOS ON (WTSOS.WorkTaskSpareId = WTS.Id)
                            LEFT JOIN WorkTasks T ON (T.Id = WTS.ParentId)                    
                            LEFT JOIN Suppliers S ON (S.Id = WTS.SupplierId)
                            LEFT JOIN Warehouses WH ON (WH.Id = WTS.WarehouseId)
                            LEFT JOIN Units U ON (U.Id = WTS.UnitId)
                            LEFT JOIN WorkOrderChangeLog WCL ON ((WCL.TaskSpareId = WTS.Id) AND (WCL.Change = {(int)ChangeType.DeleteTaskSpare}))
                WHERE 
                            {whereClause}";
        }

        #endregion
    }
}
