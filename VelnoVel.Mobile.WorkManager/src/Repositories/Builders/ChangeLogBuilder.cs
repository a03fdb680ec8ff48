using System.Collections.Generic;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Repositories.Builders
{
    /// <summary>
    /// Builds insert statements for change log entries.
    /// </summary>
    public class ChangeLogBuilder : SqlBuilderBase
    {
        /// <summary>
        ///     Creates a batch of insert statements (executed as one transaction) for inserting the passed in records.
        /// </summary>
        /// <param name = "records"></param>
        /// <returns></returns>
        public List<SqlBuilderResult> CreateInsertStatements(List<WorkOrderChangeLogEntry> records)
        {
            // PreconfiguredReasonServerId is in the exclusion set, so it is not written as a
            // column of this table.
            return BuildInsertStatements(records, "WorkOrderChangeLog", new HashSet<string>{"PreconfiguredReasonServerId"});
        }
    }
}
