/*
 * Returns the lookup root causes stored for one user profile connection, running its query inside
 * RepositoryBase.RunRepositoryTaskAsync along with the caller's results collection and a log
 * message.
 */
using System.Collections.Generic;
using VelnoVel.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public class LookupRootCauseRepository : RepositoryBase, IRootCauseRepository
    {
        public LookupRootCauseRepository(IDbStore dbStore) : base(dbStore)
        {
        }

        public async System.Threading.Tasks.Task<List<LookupRootCause>> FetchLookupRootCausesAsync(int userProfileConnectionId, Notification results)
        {
            string defaultErrorMessage = "Root Causes Repository: Fetching RootCauses";

            return await RunRepositoryTaskAsync(
                action: (connection, notification) =>
                {
                    // The only filter is the connection id bound to the ? placeholder, so every
                    // root cause row of that connection is returned, with no further narrowing.
                    return connection.Query<LookupRootCause>(SqlConstants.SqlSelectLookupRootCauses, userProfileConnectionId);
                },
                results: results,
                logMessage: defaultErrorMessage
            ).ConfigureAwait(false);
        }

        private static class SqlConstants
        {
            public const string SqlSelectLookupRootCauses = "SELECT * FROM LookupRootCauses WHERE (UserProfileConnectionId = ?)";
        }
    }
}
