/*
 * Fetches the reason codes for one user profile connection and one classification with a single
 * parameterised query, run through the base class's async task runner together with the caller's
 * notification and a task name.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    /// <summary>
    /// Read-only lookup of reason codes configured per user profile connection and classification.
    /// </summary>
    public class WorkOrderPreconfiguredReasonsRepository : RepositoryBase, IWorkOrderPreconfiguredReasonsRepository
    {
        /// <summary>
        /// Holds the SQL as a compile-time constant; the leading blank lines and indentation inside
        /// the literal are whitespace that SQLite ignores.
        /// </summary>
        private static class SqlConstants
        {
            /// <summary>
            /// Results are ordered by SequenceNumber, so callers receive the reasons in their
            /// configured display order.
            /// </summary>
            public const string SqlSelectLookupWorkOrderPreconfiguredReasons = @"

                SELECT 
                    * 
                FROM 
                    LookupWorkOrderPreconfiguredReasons 
                WHERE 
                    (UserProfileConnectionId = ?) AND (Classification = ?)
                Order By
                    SequenceNumber";
        }

        /// <summary>
        /// Keeps no state of its own; every query reaches the database through the store handed to
        /// RepositoryBase.
        /// </summary>
        public WorkOrderPreconfiguredReasonsRepository(IDbStore dbStore) :base(dbStore)
        {
        }
        
        public async Task<List<LookupWorkOrderPreconfiguredReason>> FetchLookupWorkOrderPreconfiguredReasonsAsync(int userProfileConnectionId, PreconfiguredReasonClassification classification, Notification results)
        {
            // The name is the same for every call, since it carries neither the connection id nor
            // the classification.
            var taskName = $"WorkOrderPreconfiguredReasons Repository: Fetching WorkOrderPreconfiguredReasons";
            var reasonsResult = await RunRepositoryTaskAsync((connection, notification) =>
                                                             {
                                                                const string sql = SqlConstants.SqlSelectLookupWorkOrderPreconfiguredReasons;

                                                                // Parameters bind in placeholder order: the
                                                                // connection id, then the classification.
                                                                var queryResult = connection.Query<LookupWorkOrderPreconfiguredReason>(sql, userProfileConnectionId, classification);

                                                                return queryResult;

                                                             }, results, taskName);

            // The list is passed back unchecked, so callers read the results notification
            // themselves to tell a failed fetch from an empty one.
            return reasonsResult;

        }
    }

}
