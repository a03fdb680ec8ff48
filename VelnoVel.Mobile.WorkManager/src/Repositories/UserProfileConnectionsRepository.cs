/*
 * Stores and reads rows of the UserProfileConnections table by handing delegates to the base
 * class's repository-task runners, each of which receives an IDbConnection to work on. Reads take
 * a caller's Notification, and the sync and async single-row fetches share one private helper that
 * adds a not-found item when no row matches. Writes create their own Notification, run their SQL,
 * and then publish a deleted or updated event through Messenger if that notification is valid. A
 * save chooses insert or update from whether Id is set, and after an insert it copies the
 * generated key back onto the object the caller passed in.
 */
using VelnoVel.Core;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories.Builders;
using VelnoVel.Mobile.WorkManager.Resources;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public class UserProfileConnectionsRepository : RepositoryBase, IUserProfileConnectionsRepository
    {
        #region Variables

        /// <summary>
        /// Supplies the SQL text and its parameters for inserts and updates; one builder instance
        /// is reused by every save on this repository.
        /// </summary>
        private readonly UserProfileConnectionSqlBuilder _sqlBuilder = new UserProfileConnectionSqlBuilder();

        #endregion

        public UserProfileConnectionsRepository(IDbStore dbStore) : base(dbStore)
        {
        }

        #region IUserProfileConnectionsRepository Implementation

        public async Task<Notification> DeleteUserProfileConnectionAsync(int userProfileConnectionId)
        {
            string logMessage = "User Profile Connections Repository: deleting user profile connection";
            return await RunRepositoryTaskAsync(delegate (IDbConnection connection)
            {
                var results = new Notification();

                connection.Execute(
                    "DELETE FROM UserProfileConnections WHERE Id = ?",
                    userProfileConnectionId);

                if (results.IsValid())
                {
                    // Subscribers get the id that was passed in, and the event goes out only after
                    // the DELETE statement has run.
                    Messenger.Publish(new UserProfileConnectionDeletedEvent(this, userProfileConnectionId));
                }

                return results;
            }, logMessage);
        }

        /// <summary>
        /// Blocking counterpart of FetchUserProfileConnectionAsync that runs through
        /// RunRepositoryTaskOnCurrentThread; a missing row returns null and adds a not-found item
        /// to results.
        /// </summary>
        public UserProfileConnection FetchUserProfileConnection(int userProfileConnectionId, Notification results)
        {
            return RunRepositoryTaskOnCurrentThread<UserProfileConnection>(delegate (IDbConnection connection, Notification notification)
            {
                return FetchUserProfileConnection(connection, userProfileConnectionId, notification);
            }, results, "User Profile Connections Repository: Fetching user profile connection");
        }

        public async Task<UserProfileConnection> FetchUserProfileConnectionAsync(int userProfileConnectionId, Notification results)
        {
            return await RunRepositoryTaskAsync(delegate (IDbConnection connection, Notification notification)
            {
                return FetchUserProfileConnection(connection, userProfileConnectionId, notification);
            }, results, "User Profile Connections Repository: Fetching user profile connection");
        }

        /// <summary>
        /// Returns every connection whose UserProfileId matches; nothing is added to the
        /// notification when no rows match.
        /// </summary>
        public async Task<List<UserProfileConnection>> FetchUserProfileConnectionsAsync(int userProfileId, Notification results)
        {
            return await RunRepositoryTaskAsync(delegate (IDbConnection connection, Notification notification)
            {
                return connection.Query<UserProfileConnection>(
                    "SELECT * FROM UserProfileConnections WHERE UserProfileId = ?",
                    userProfileId);
            }, results, "User Profile Connections Repository: Fetching user profile connections");
        }

        /// <summary>
        /// Unfiltered overload that returns connections for all profiles.
        /// </summary>
        public async Task<List<UserProfileConnection>> FetchUserProfileConnectionsAsync(Notification results)
        {
            return await RunRepositoryTaskAsync(delegate (IDbConnection connection, Notification notification)
            {
                return connection.Query<UserProfileConnection>("SELECT * FROM UserProfileConnections");
            }, results, "User Profile Connections Repository: Fetching user profile connections");
        }

        public async Task<Notification> SaveUserProfileConnectionAsync(UserProfileConnection userProfileConnection)
        {
            // A null Id marks a new row: for example, Id null goes down the insert path and Id
            // then holds the generated key, while Id 7 goes down the update path built by the SQL
            // builder.
            bool isInsert = !userProfileConnection.Id.HasValue;
            string logMessage = "User Profile Connections Repository: "
                + $"{(isInsert ? "Inserting" : "Updating")} user profile connection";

            return await RunRepositoryTaskAsync(delegate (IDbConnection connection)
            {
                var results = new Notification();

                SqlBuilderResult builderResult = isInsert
                    ? _sqlBuilder.CreateInsertStatement(userProfileConnection)
                    : _sqlBuilder.CreateUpdateStatement(userProfileConnection);

                connection.Execute(builderResult.Statement, builderResult.Parameters);

                if (isInsert)
                {
                    // Reads the key on the same connection right after the INSERT, so it belongs
                    // to the row just written; because the caller's object is changed, a later
                    // save of that object takes the update path.
                    userProfileConnection.Id = connection.GetAutoIncrementPrimaryKey("UserProfileConnections");
                }

                if (results.IsValid())
                {
                    // The event is published for both inserts and updates and carries the object
                    // with its Id already set.
                    Messenger.Publish(new UserProfileConnectionUpdatedMessageEvent(this, userProfileConnection));
                }

                return results;
            }, logMessage);
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Shared by both single-row fetch methods. SingleOrDefault returns null for zero rows and
        /// throws if more than one row has the same Id.
        /// </summary>
        private UserProfileConnection FetchUserProfileConnection(
            IDbConnection connection,
            int userProfileConnectionId,
            Notification results)
        {
            UserProfileConnection userProfileConnection = connection.Query<UserProfileConnection>(
                "SELECT * FROM UserProfileConnections WHERE Id = ?",
                    userProfileConnectionId).SingleOrDefault();

            if (userProfileConnection is null)
            {
                // The id is put into the resource message with invariant-culture formatting.
                results.Add(new NotificationItem(string.Format(CultureInfo.InvariantCulture, AppResources.UserProfileConnectionIdNotFound, userProfileConnectionId)));
            }

            return userProfileConnection;
        }
        #endregion
    }
}
