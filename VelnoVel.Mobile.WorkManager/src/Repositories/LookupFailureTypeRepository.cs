/*
 * Returns the lookup failure types stored for one user profile connection by running a query
 * through RepositoryBase.RunRepositoryTaskAsync, together with the caller's results collection and
 * a log message.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public class LookupFailureTypeRepository : RepositoryBase, IFailureTypeRepository
    {
        public LookupFailureTypeRepository(IDbStore dbStore) : base(dbStore)
        {
        }

        public async System.Threading.Tasks.Task<List<LookupFailureType>> FetchLookupFailureTypesAsync(int userProfileConnectionId, Notification results)
        {
            string defaultErrorMessage = "Failure Types Repository: Fetching LookupFailureTypes";

            return await RunRepositoryTaskAsync(
                action: (connection, notification) =>
                {
                    // The single ? placeholder is bound to userProfileConnectionId, so rows
                    // belonging to other connections in the same table are excluded.
                    return connection.Query<LookupFailureType>(SqlConstants.SqlSelectLookupFailureTypes, userProfileConnectionId);
                },
                results: results,
                logMessage: defaultErrorMessage
            ).ConfigureAwait(false);
        }

        private static class SqlConstants
        {
            public const string SqlSelectLookupFailureTypes = "SELECT * FROM LookupFailureTypes WHERE (UserProfileConnectionId = ?)";
        }
    }
}
