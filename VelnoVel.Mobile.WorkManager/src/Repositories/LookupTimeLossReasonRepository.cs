/*
 * Reads the time-loss reasons stored for one user profile connection by handing a single
 * parameterized query, the caller's Notification and an operation label to the RepositoryBase task
 * runner.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public class LookupTimeLossReasonRepository : RepositoryBase, ITimeLossReasonRepository
    {
        public LookupTimeLossReasonRepository(IDbStore dbStore)
            : base(dbStore)
        {
        }

        public async Task<List<LookupTimeLossReason>> FetchLookupTimeLossReasonsAsync(int userProfileConnectionId, Notification results)
        {
            const string operation = "Time Loss Reason Repository: Fetching TimeLossReasons";

            return await RunRepositoryTaskAsync(
                (connection, notification) =>
                {
                    // The single ? placeholder is bound to userProfileConnectionId, so only rows
                    // with a matching UserProfileConnectionId are returned, mapped column by
                    // column onto LookupTimeLossReason.
                    return connection.Query<LookupTimeLossReason>(SqlConstants.SqlSelectLookupTimeLossReasons, userProfileConnectionId);
                }, results, operation);
        }

        private static class SqlConstants
        {
            public const string SqlSelectLookupTimeLossReasons = "SELECT * FROM LookupTimeLossReasons WHERE (UserProfileConnectionId = ?)";
        }
    }
}
