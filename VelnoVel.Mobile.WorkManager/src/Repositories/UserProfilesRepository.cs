/*
 * Keeps the UserProfiles table to a single profile. An insert first checks, as a separate
 * repository task, whether any profile exists, and if so it clears the table before inserting.
 * Reads load every row and assert that there is at most one. The remaining methods update
 * LastActiveConnectionId or delete the rows, and they report the outcome as a Notification based
 * on how many rows the statement affected. All of the work runs in delegates handed to the base
 * class's repository-task runners.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories.Builders;
using VelnoVel.Mobile.WorkManager.Resources;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public class UserProfilesRepository : RepositoryBase, IUserProfilesRepository
    {
        #region Variables

        /// <summary>
        /// Supplies the SQL text and its parameters for the insert and update paths of
        /// SaveUserProfileAsync.
        /// </summary>
        private readonly UserProfileSqlBuilder _sqlBuilder = new UserProfileSqlBuilder();

        #endregion

        public UserProfilesRepository(IDbStore dbStore) : base(dbStore)
        {
        }

        #region Private Members

        /// <summary>
        /// Loads all rows instead of filtering, so the assertion can see a count above one; zero
        /// rows gives null and one row gives that profile.
        /// </summary>
        private UserProfile FetchSingleUserProfile(IDbConnection connection)
        {
            List<UserProfile> profiles = connection.Query<UserProfile>("SELECT * FROM UserProfiles");
            Check.Assert(profiles.Count <= 1, () => $"Only one user profile must be found, but {profiles.Count} were found.");
            return profiles.SingleOrDefault();
        }

        #endregion

        #region IUserProfilesRepository Implementation

        /// <summary>
        /// Blocking version that runs on the calling thread; both public fetches share the private
        /// helper above.
        /// </summary>
        public UserProfile FetchSingleUserProfile(Notification results)
        {
            return RunRepositoryTaskOnCurrentThread<UserProfile>(delegate (IDbConnection connection, Notification notification)
            {
                return FetchSingleUserProfile(connection);
            }, results, "User Profiles Repository: Fetching single user profile");
        }

        public async Task<UserProfile> FetchSingleUserProfileAsync(Notification results)
        {
            return await RunRepositoryTaskAsync(delegate (IDbConnection connection, Notification notification)
            {
                return FetchSingleUserProfile(connection);
            }, results, "User Profiles Repository: Fetching single user profile");
        }

        public async Task<bool> HasAnyUserProfilesAsync()
        {
            // The count query has no caller-supplied notification, so it gets a fresh success
            // notification.
            Notification notification = Notification.Success();
            return await RunRepositoryTaskAsync<bool>(delegate (IDbConnection connection, Notification notif)
            {
                // For example, 0 rows gives false and 3 rows gives true.
                return connection.ExecuteScalar<int>("SELECT COUNT(*) FROM UserProfiles") > 0;
            }, notification, $"User Profiles Repository: {nameof(HasAnyUserProfilesAsync)}");
        }

        public async Task<Notification> SaveUserProfileAsync(UserProfile userProfile)
        {
            bool isInsert = !userProfile.Id.HasValue;
            // The check runs only for inserts and finishes before the save task starts, so updates
            // never clear the table. For example, an insert while one profile exists gives true,
            // which leads to a DELETE followed by an INSERT and leaves one row.
            bool deleteAllProfiles = isInsert && await HasAnyUserProfilesAsync();
            string debugMessage = "User Profiles Repository: "
                + $"{(isInsert ? "Inserting" : "Updating")} single user profile";

            return await RunRepositoryTaskAsync(delegate (IDbConnection connection)
            {
                var results = new Notification();

                if (deleteAllProfiles)
                {
                    debugMessage +=
                        "\nUser Profiles Repository: First Delete All existing Profiles before Insert";
                    // Has to run before the insert below so that only the new profile remains
                    // afterwards.
                    connection.Execute("DELETE FROM UserProfiles");
                }

                SqlBuilderResult builderResult = isInsert
                    ? _sqlBuilder.CreateInsertStatement(userProfile)
                    : _sqlBuilder.CreateUpdateStatement(userProfile);

                connection.Execute(builderResult.Statement, builderResult.Parameters);

                if (isInsert)
                {
                    // Copies the generated key onto the caller's object, so a later save of that
                    // object becomes an update.
                    userProfile.Id = connection.GetAutoIncrementPrimaryKey("UserProfiles");
                }

                return results;
            }, debugMessage);
        }

        public async Task<Notification> SetLastActiveConnectionIdAsync(int profileId, int connectionId)
        {
            string debugMessage = "User Profiles Repository: Setting last active connection id to " +
                                  $"{connectionId} on user profile with id {profileId}";

            return await RunRepositoryTaskAsync(delegate (IDbConnection connection)
            {
                // Execute returns the number of rows affected, and the result below depends on it.
                int rows = connection.Execute(
                    "UPDATE UserProfiles SET LastActiveConnectionId = ? WHERE Id = ?",
                    connectionId,
                    profileId);

                // Exactly one updated row counts as success; 0 rows means no profile has that id,
                // and the failure message includes the id formatted with the invariant culture.
                return rows == 1
                    ? Notification.Success()
                    : Notification.Failure(string.Format(CultureInfo.InvariantCulture, AppResources.UserProfileIdNotFound, profileId));
            }, debugMessage);
        }

        /// <summary>
        /// Deletes every row in UserProfiles and succeeds only when exactly one row was affected: a
        /// table holding the single profile gives success, and an empty table gives 0 rows and the
        /// could-not-delete message.
        /// </summary>
        public async Task<Notification> DeleteAllProfiles(int connectionId)
        {
            string debugMessage = $"Delete All Profiles Repository: Setting last active connection id to {connectionId}";

            return await RunRepositoryTaskAsync(delegate (IDbConnection connection)
            {
                int rows = connection.Execute("DELETE FROM UserProfiles", connectionId);

                return rows == 1
                    ? Notification.Success()
                    : Notification.Failure(AppResources.MessageCouldNotDeleteProfile);
            }, debugMessage);
        }

        #endregion
    }
}
