/*
 * Maps SystemOptionsApplicableWorkOrderStatus records to rows of
 * SystemOptionsApplicableWorkOrderStatuses through the shared base builders.
 */
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;

namespace VelnoVel.Mobile.WorkManager.Repositories.Builders
{
    public class SystemOptionsApplicableWorkOrderStatusesSqlBuilder : SqlBuilderBase
    {
        public List<SqlBuilderResult> CreateInsertStatements(List<SystemOptionsApplicableWorkOrderStatus> records)
        {
            // The empty ignore set writes Id from each record here, while the single-record
            // CreateInsertStatement leaves Id out.
            return BuildInsertStatements(records, "SystemOptionsApplicableWorkOrderStatuses", new HashSet<string>());
        }

        public List<SqlBuilderResult> CreateUpdateStatements(List<SystemOptionsApplicableWorkOrderStatus> records)
        {
            // Rows are matched by connection and server id, both inlined into the WHERE text, and
            // Id is kept out of the SET list.
            return BuildUpdateStatements(records, "SystemOptionsApplicableWorkOrderStatuses", 
                (record) => $"(UserProfileConnectionId = {record.UserProfileConnectionId}) AND (ServerId = {record.ServerId})",
                new HashSet<string> { "Id" });
        }

        public SqlBuilderResult CreateInsertStatement(SystemOptionsApplicableWorkOrderStatus model)
        {
            return BuildInsertStatement(model, "SystemOptionsApplicableWorkOrderStatuses", new HashSet<string> { "Id" });
        }
    }
}
