/*
 * Reads type-of-work records from local storage. Each async method runs one query through
 * RunRepositoryTaskAsync, passing along the caller's Notification and an operation label. Each
 * returns either the full list of rows or only the first matching row. The SQL lives in
 * SqlConstants, and its ? placeholders are filled in order from the arguments given to Query.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public class TypeOfWorkRepository : RepositoryBase, ITypeOfWorkRepository
    {
        private static class SqlConstants
        {
            public const string SqlSelectLookupTypesOfWork =
                "SELECT * " +
                "FROM LookupTypesOfWork " +
                "WHERE " +
                "(UserProfileConnectionId = ?)";

            public const string SqlSelectTypeOfWork =
                "SELECT * " +
                "FROM TypesOfWork " +
                "WHERE " +
                "(Id = ?)";

            /// <summary>
            /// Filters on both the connection and ServerId, and the placeholders are bound in that
            /// order.
            /// </summary>
            public const string SqlSelectLookupTypeOfWork =
                "SELECT * " +
                "FROM LookupTypesOfWork " +
                "WHERE " +
                "(UserProfileConnectionId = ?) AND " +
                "(ServerId = ?)";
        }

        public TypeOfWorkRepository(IDbStore dbStore) : base(dbStore) {}

        /// <summary>
        /// Returns every lookup type of work stored for one user profile connection.
        /// </summary>
        public async Task<List<LookupTypeOfWork>> FetchLookupTypesOfWorkAsync(int userProfileConnectionId, Notification results)
        {
            const string operation = "TypeOfWorkRepository: Fetching TypesOfWork";

            return await RunRepositoryTaskAsync(
                        (connection, notification) =>
                        {
                            return connection.Query<LookupTypeOfWork>(
                                        SqlConstants.SqlSelectLookupTypesOfWork, userProfileConnectionId);
                        },
                        results,
                        operation);
        }

        public async Task<TypeOfWork> FetchTypeOfWorkAsync(int typeOfWorkMobileId, Notification results)
        {
            const string operation = "TypeOfWorkRepository: Fetching TypeOfWork";

            // Declared outside the lambda and stays null when the query returns no rows, so the
            // caller gets null rather than an exception.
            TypeOfWork result = null;
            return await RunRepositoryTaskAsync(
                        (connection, notification) =>
                        {
                            var queryResults = connection.Query<TypeOfWork>(SqlConstants.SqlSelectTypeOfWork, typeOfWorkMobileId);

                            // Any rows after the first are ignored.
                            if (queryResults != null && queryResults.Count > 0)
                            {
                                result = queryResults[0];
                            }

                            return result;
                        },
                        results,
                        operation);
        }

        /// <summary>
        /// Follows the same first-row-or-null pattern as FetchTypeOfWorkAsync, but reads
        /// LookupTypesOfWork by connection and server id.
        /// </summary>
        public async Task<LookupTypeOfWork> FetchLookupTypeOfWorkAsync(int userProfileConnectionId,long serverId,  Notification results)
        {
            const string operation = "LookupTypeOfWorkRepository: Fetching LookupTypeOfWork";

            LookupTypeOfWork result = null;
            return await RunRepositoryTaskAsync(
                        (connection, notification) =>
                        {
                            var queryResults = connection.Query<LookupTypeOfWork>(SqlConstants.SqlSelectLookupTypeOfWork, userProfileConnectionId ,serverId);

                            if (queryResults != null && queryResults.Count > 0)
                            {
                                result = queryResults[0];
                            }

                            return result;
                        },
                        results,
                        operation);
        }

    }
}
