/*
 * Returns the lookup repair types stored for one user profile connection by handing a query
 * lambda, the caller's results and a log message to RepositoryBase.RunRepositoryTaskAsync.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public class LookupRepairTypeRepository : RepositoryBase, IRepairTypeRepository
    {
        public LookupRepairTypeRepository(IDbStore dbStore) : base(dbStore)
        {
        }

        public async System.Threading.Tasks.Task<List<LookupRepairType>> FetchLookupRepairTypesAsync(int userProfileConnectionId, Notification results)
        {
            string defaultErrorMessage = "Repair Types Repository: Fetching RepairTypes";

            return await RunRepositoryTaskAsync(
                action: (connection, notification) =>
                {
                    // userProfileConnectionId fills the one ? placeholder, limiting the rows to
                    // that connection; for connection 7 only rows with UserProfileConnectionId 7
                    // come back.
                    return connection.Query<LookupRepairType>(SqlConstants.SqlSelectLookupRepairTypes,userProfileConnectionId );
                },
                results: results,
                logMessage: defaultErrorMessage
            ).ConfigureAwait(false);
        }

        private static class SqlConstants
        {
            public const string SqlSelectLookupRepairTypes = "SELECT * FROM LookupRepairTypes WHERE (UserProfileConnectionId = ?)";
        }
    }
}
