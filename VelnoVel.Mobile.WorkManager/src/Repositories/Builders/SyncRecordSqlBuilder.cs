/*
 * Builds the SQL used to store and read sync records and their separately stored content. Inserts
 * reuse the reflected column list of SyncRecord. The select builders list every SyncRecord column
 * under the alias T, either with a WHERE clause inlined from an integer id or joined to WorkOrders
 * filtered by a bound connection id. Content lives in SyncRecordContent and is written and read
 * with fixed parameterized statements keyed by sync record id.
 */
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Linq;

namespace VelnoVel.Mobile.WorkManager.Repositories.Builders
{
    public class SyncRecordSqlBuilder : SqlBuilderBase
    {
        /// <summary>
        /// The empty ignore set means every mapped property, Id included, becomes an insert column.
        /// </summary>
        public SqlBuilderResult BuildInsertStatement(SyncRecord entry)
        {
            return BuildInsertStatement(entry, "SyncRecords", new HashSet<string>());
        }

        public SqlBuilderResult BuildInsertStatementForContent(int syncRecordId, string content)
        {
            return new SqlBuilderResult(
                "INSERT INTO SyncRecordContent (SyncRecordId, Content) VALUES (?,?)",
                syncRecordId,
                content
            );
        }

        public SqlBuilderResult BuildSelectByWorkOrderId(int workOrderId)
        {
            // The id is written into the SQL text, so the result carries no parameters; e.g. 42
            // gives "WHERE (T.WorkOrderId = 42)".
            var whereClause = $"WHERE (T.WorkOrderId = {workOrderId})";
            return BuildSelectSyncRecords(whereClause);
        }

        public SqlBuilderResult BuildSelectByUserProfileConnectionId(int userProfileConnectionId)
        {
            var ignoreColumns = new List<string>();
            var properties = GetPropertiesForSQLite<SyncRecord>();

            var columns = string.Empty;

            // Each column becomes "T.Name,\r\n", and the TrimEnd below drops the trailing comma
            // and line break so the last column ends the list. The ignore list is empty, so every
            // mapped column is selected.
            columns = properties.Where(x => ignoreColumns.Contains(x.Name) == false).Aggregate(columns, (current, property) => current + "T." + property.Name + ",\r\n");

            var sql = $@"
                SELECT 
                    {columns.TrimEnd(new[] { ',', '\r', '\n' })} 
                FROM 
                    SyncRecords T
                    JOIN WorkOrders W ON ((W.Id = T.WorkOrderId) AND (W.UserProfileConnectionId = ?))";

            // The inner join returns only sync records whose work order belongs to the bound
            // connection.
            return new SqlBuilderResult(sql, userProfileConnectionId);
        }

        public SqlBuilderResult BuildSelectBySyncRecordId(int syncRecordId)
        {
            var whereClause = $"WHERE (T.Id = {syncRecordId})";
            return BuildSelectSyncRecords(whereClause);
        }

        /// <summary>
        /// Shared by the id-based selects; whereClause is pasted after the FROM clause and must
        /// start with WHERE.
        /// </summary>
        private SqlBuilderResult BuildSelectSyncRecords(string whereClause)
        {
            var ignoreColumns = new List<string>();
            var properties = GetPropertiesForSQLite<SyncRecord>();

            var columns = string.Empty;

            columns = properties.Where(x => ignoreColumns.Contains(x.Name) == false).Aggregate(columns, (current, property) => current + "T." + property.Name + ",\r\n");

            var sql = $@"
                SELECT 
                    {columns.TrimEnd(new[] { ',', '\r', '\n' })} 
                FROM 
                    SyncRecords T
                {whereClause}";

            return new SqlBuilderResult(sql);
        }

        public SqlBuilderResult BuildSelectContent(int syncRecordId)
        {
            return new SqlBuilderResult($@"
                SELECT 
                    Content 
                FROM 
                    SyncRecordContent
                WHERE 
                    (SyncRecordId = ?)", syncRecordId);
        }
    }
}
