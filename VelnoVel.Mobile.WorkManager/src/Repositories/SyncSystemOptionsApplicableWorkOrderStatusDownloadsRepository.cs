/*
 * Stores downloaded SystemOptionsApplicableWorkOrderStatus records in the local database, scoped
 * by UserProfileConnectionId, and deletes them by server id. Both save methods split the incoming
 * list into records whose ServerId already has a local row, which are updated, and the rest, which
 * are inserted. The SQL builder produces the statements, which run inside a savepoint on the
 * connection supplied by RunRepositoryTaskAsync.
 * SaveDownloadedSystemOptionsApplicableWorkOrderStatusesAsyncold also reads back the new local Ids
 * and writes them onto the inserted objects, while
 * SaveDownloadedSystemOptionsApplicableWorkOrderStatusesAsync uses its own FetchExistingRecordIds
 * lookup and leaves Ids as they were.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories.Builders;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    /// <summary>
    /// Repository to manage syncing pipeline for SystemOptionsApplicableWorkOrderStatus
    /// </summary>
    public class SyncSystemOptionsApplicableWorkOrderStatusDownloadsRepository : SyncDownloadsRepositoryBase, ISyncSystemOptionsApplicableWorkOrderStatusDownloadsRepository
    {
        /// <summary>
        /// Shared builder that turns lists of records into statements, each carrying Statement text
        /// and Parameters for connection.Execute.
        /// </summary>
        private readonly SystemOptionsApplicableWorkOrderStatusesSqlBuilder _sqlBuilder = new SystemOptionsApplicableWorkOrderStatusesSqlBuilder();

        public SyncSystemOptionsApplicableWorkOrderStatusDownloadsRepository(IDbStore dbStore) : base(dbStore)
        {
            Check.ArgumentNotNull(dbStore);
        }

        public async Task<Notification> DeleteSystemOptionsApplicableWorkOrderStatusByServerIdAsync(int userProfileConnectionId, long systemOptionsApplicableWorkOrderStatusServerId)
        {
            const string taskDescription = "SyncSystemOptionsApplicableWorkOrderStatusDownloadsRepository: Delete SystemOptionsApplicableWorkOrderStatus";

            return await RunRepositoryTaskAsync(
                connection =>
                {
                    // Both conditions are needed because the same ServerId may exist under another
                    // UserProfileConnectionId, and those rows stay untouched; a ServerId with no
                    // local row simply deletes zero rows.
                    connection.Execute("DELETE FROM SystemOptionsApplicableWorkOrderStatuses WHERE UserProfileConnectionId = ? AND ServerId =?", userProfileConnectionId, systemOptionsApplicableWorkOrderStatusServerId);
                },
                taskDescription);
        }

        public async Task<Notification> SaveDownloadedSystemOptionsApplicableWorkOrderStatusesAsyncold(int userProfileConnectionId, List<SystemOptionsApplicableWorkOrderStatus> downloadedSystemOptionsApplicableWorkOrderStatuses)
        {
            Check.ArgumentNotNull(downloadedSystemOptionsApplicableWorkOrderStatuses);

            // An empty list returns an empty Notification without starting a repository task.
            if (downloadedSystemOptionsApplicableWorkOrderStatuses.Count <= 0)
            {
                return new Notification();
            }

            return await RunRepositoryTaskAsync(
                connection =>
                {
                    var newSystemOptionsApplicableWorkOrderStatuses = new List<SystemOptionsApplicableWorkOrderStatus>();
                    var updatedSystemOptionsApplicableWorkOrderStatus = new List<SystemOptionsApplicableWorkOrderStatus>();
                    var serverIdFilter = string.Join(",", downloadedSystemOptionsApplicableWorkOrderStatuses.Select(x => x.ServerId));
                    const string safetyMessageTableName = "SystemOptionsApplicableWorkOrderStatuses";
                    // The result is read as a map from ServerId to local Id: downloaded ServerIds
                    // 10 and 11 with only 10 stored as Id 3 give {10: 3}, so 10 becomes an update
                    // and 11 an insert.
                    var serverIdsByMobileId = FetchMobileIdsForServerIds(connection, userProfileConnectionId, safetyMessageTableName, serverIdFilter);

                    foreach (var downloadedMessage in downloadedSystemOptionsApplicableWorkOrderStatuses)
                    {
                        if (serverIdsByMobileId.TryGetValue(downloadedMessage.ServerId, out int mobileId))
                        {
                            updatedSystemOptionsApplicableWorkOrderStatus.Add(downloadedMessage);
                            // Updated records take the existing local Id so their update
                            // statements can target that row; their UserProfileConnectionId is not
                            // reassigned here.
                            downloadedMessage.Id = mobileId;
                            continue;
                        }
                        // Only new records get the connection id stamped before their insert
                        // statements are built.
                        downloadedMessage.UserProfileConnectionId = userProfileConnectionId;
                        newSystemOptionsApplicableWorkOrderStatuses.Add(downloadedMessage);
                    }

                    var inserts = _sqlBuilder.CreateInsertStatements(newSystemOptionsApplicableWorkOrderStatuses);
                    var updates = _sqlBuilder.CreateUpdateStatements(updatedSystemOptionsApplicableWorkOrderStatus);

                    // Inserts and updates run between SaveTransactionPoint and Release, grouping
                    // them under one savepoint on the connection.
                    var savePoint = connection.SaveTransactionPoint();

                    foreach (var statement in inserts)
                    {
                        connection.Execute(statement.Statement, statement.Parameters);
                    }

                    foreach (var update in updates)
                    {
                        connection.Execute(update.Statement, update.Parameters);
                    }

                    connection.Release(savePoint);

                    // Inserted rows only have local Ids after the inserts, so they are read back
                    // by ServerId; the indexer below throws KeyNotFoundException if an inserted
                    // ServerId is not found.
                    var serverIdsByNewMobileId =
                        FetchMobileIdsForServerIds(connection, userProfileConnectionId, safetyMessageTableName, string.Join(",", newSystemOptionsApplicableWorkOrderStatuses.Select(x => x.ServerId)));

                    foreach (var updated in newSystemOptionsApplicableWorkOrderStatuses)
                    {
                        updated.Id = serverIdsByNewMobileId[updated.ServerId];
                    }

                    return Notification.Success();
                },
                "SyncSystemOptionsApplicableWorkOrderStatusDownloadsRepository: Bulk saving downloaded SystemOptionsApplicableWorkOrderStatuses");
        }

        public async Task<Notification> SaveDownloadedSystemOptionsApplicableWorkOrderStatusesAsync(int userProfileConnectionId, List<SystemOptionsApplicableWorkOrderStatus> records)
        {
            const string taskDescription = "SyncSystemOptionsApplicableWorkOrderStatusDownloadsRepository: Save SystemOptionsApplicableWorkOrderStatus";

            return await RunRepositoryTaskAsync(
                connection =>
                {
                    foreach (var record in records)
                    {
                        // Every record is stamped before splitting, so inserts and updates both
                        // carry the caller's UserProfileConnectionId.
                        record.UserProfileConnectionId = userProfileConnectionId;
                    }

                    var recordIds = records.Select(x => x.ServerId).ToList();
                    // The returned set of stored ServerIds drives both filters below, sending each
                    // record to exactly one of the insert or update lists.
                    var existingLocationRecordIds = FetchExistingRecordIds(connection, userProfileConnectionId, recordIds);

                    var inserts = _sqlBuilder.CreateInsertStatements(records
                       .Where(x=>!existingLocationRecordIds.Contains(x.ServerId))
                       .ToList());

                    var updates = _sqlBuilder.CreateUpdateStatements(records
                        .Where(x=>existingLocationRecordIds.Contains(x.ServerId))
                        .ToList());
                    
                    var savePoint = connection.SaveTransactionPoint();

                    // perform the SQL
                    foreach (var insert in inserts)
                    {
                        connection.Execute(insert.Statement, insert.Parameters);
                    }

                    foreach (var update in updates)
                    {
                        connection.Execute(update.Statement, update.Parameters);
                    }

                    // Records are not given their local Id here, so Id keeps whatever value the
                    // caller's objects already held.
                    connection.Release(savePoint);
                },
                taskDescription);
        }

        private HashSet<long> FetchExistingRecordIds(IDbConnection connection, int userProfileConnectionId, List<long> ids)
        {
            // The id list is joined straight into the IN clause, so ids 5 and 9 give IN (5,9),
            // while the connection id is bound as a parameter.
            var sql = @"SELECT ServerId FROM SystemOptionsApplicableWorkOrderStatuses WHERE (UserProfileConnectionId = ?) AND (ServerId IN (" + string.Join(",", ids) + "))";
            var controlsNeededForSafetyMessages = connection.Query<SystemOptionsApplicableWorkOrderStatus>(sql, userProfileConnectionId);
            // Only ServerId is selected, so the mapped objects carry nothing else; the HashSet
            // drops duplicates and gives constant-time Contains for the two filters.
            var existingRecordIds = new HashSet<long>(controlsNeededForSafetyMessages.Select(sm => sm.ServerId));

            return existingRecordIds;
        }
    }
}
