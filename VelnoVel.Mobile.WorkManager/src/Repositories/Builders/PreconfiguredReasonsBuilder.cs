using System.Collections.Generic;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Repositories.Builders
{
    /// <summary>
    /// Builds statements for preconfigured reasons.
    /// </summary>
    public class PreconfiguredReasonsBuilder : SqlBuilderBase
    {
        /// <summary>
        ///     Creates a batch of insert statements (executed as one transaction) for inserting the passed in records.
        /// </summary>
        /// <param name = "records"></param>
        /// <returns></returns>
        public List<SqlBuilderResult> CreateInsertStatements(List<LookupWorkOrderPreconfiguredReason> records)
        {
            // The exclusion set is empty, so every property, including Id, is written.
            return BuildInsertStatements(records, "LookupWorkOrderPreconfiguredReasons", new HashSet<string>());
        }

        /// <summary>
        ///     Creates a batch of update statements (executed as one transaction) for updating the passed in records.
        /// </summary>
        /// <param name = "records"></param>
        /// <returns></returns>
        public List<SqlBuilderResult> CreateUpdateStatements(List<LookupWorkOrderPreconfiguredReason> records)
        {

            // Rows are matched on connection and server id. Only Id is left out of the SET list.
            return BuildUpdateStatements(records, "LookupWorkOrderPreconfiguredReasons",
                                         record => string.Format("(UserProfileConnectionId = {0}) AND (ServerId = {1})",
                                         record.UserProfileConnectionId,
                                         record.ServerId),
                                         new HashSet<string> { "Id" });
        }
    }
}
