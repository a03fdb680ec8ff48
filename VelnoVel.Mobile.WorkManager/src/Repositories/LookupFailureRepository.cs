/*
 * Reads the lookup failure rows stored for one user profile connection, optionally narrowed to a
 * single failure type. The query runs through RepositoryBase.RunRepositoryTaskAsync, which
 * receives the caller's results and a log message.
 */
using System.Collections.Generic;
using VelnoVel.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public class LookupFailureRepository : RepositoryBase, IFailureRepository
    {
        public LookupFailureRepository(IDbStore dbStore) : base(dbStore)
        {
        }

        public async System.Threading.Tasks.Task<List<LookupFailure>> FetchLookupFailuresAsync(int userProfileConnectionId, long? failureTypeServerId, Notification results)
        {
            string defaultErrorMessage = "Failures Repository: Fetching Failures";

            return await RunRepositoryTaskAsync(
                action: (connection, notification) =>
                {
                    // The ? placeholders bind in argument order: connection id, then failure type
                    // id. A null failureTypeServerId selects every failure for the connection,
                    // while a value such as 12 keeps only rows whose FailureTypeServerId is 12.
                    return failureTypeServerId.HasValue ? connection.Query<LookupFailure>(SqlConstants.SqlSelectLookupFailuresByFailureTypeServerId,userProfileConnectionId, failureTypeServerId ): connection.Query<LookupFailure>(SqlConstants.SqlSelectLookupFailures,userProfileConnectionId );
                },
                results: results,
                logMessage: defaultErrorMessage
            ).ConfigureAwait(false);
        }

        private static class SqlConstants
        {
            public const string SqlSelectLookupFailures = "SELECT * FROM LookupFailures WHERE (UserProfileConnectionId = ?)";

            public const string SqlSelectLookupFailuresByFailureTypeServerId = "SELECT * FROM LookupFailures WHERE (UserProfileConnectionId = ?) AND (FailureTypeServerId = ?)";
        }
    }
}
