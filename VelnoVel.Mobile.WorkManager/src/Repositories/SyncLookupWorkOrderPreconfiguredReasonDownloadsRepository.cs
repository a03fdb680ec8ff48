/*
 * Stores downloaded work order preconfigured reasons in LookupWorkOrderPreconfiguredReasons,
 * scoped by user profile connection. Saving first looks up which incoming ServerIds already exist
 * for that connection, then inserts the new ones and updates the existing ones under one
 * savepoint. Deleting removes a single reason by connection and server id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories.Builders;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public class SyncLookupWorkOrderPreconfiguredReasonDownloadsRepository : RepositoryBase, ISyncWorkOrderPreconfiguredReasonDownloadsRepository
    {
        /// <summary>
        /// Turns lists of reasons into statement and parameter pairs that Save runs one by one.
        /// </summary>
        private readonly PreconfiguredReasonsBuilder _builder = new PreconfiguredReasonsBuilder();

        public SyncLookupWorkOrderPreconfiguredReasonDownloadsRepository(IDbStore dbStore) : base(dbStore)
        {
        }

        #region Delete

        /// <summary>
        /// The delete matches both the connection id and the server id, so a reason with the same
        /// server id under another connection stays. No match deletes nothing.
        /// </summary>
        public async Task<Notification> DeleteWorkOrderPreconfiguredReasonByServerIdAsync(int userProfileConnectionId, long workOrderPreconfiguredReasonServerId)
        {
            var taskName = $"{nameof(SyncLookupWorkOrderPreconfiguredReasonDownloadsRepository)}: Delete reason";
            return await RunRepositoryTaskAsync(connection =>
            {
                connection.Execute("DELETE FROM LookupWorkOrderPreconfiguredReasons WHERE UserProfileConnectionId = ? AND ServerId =?", userProfileConnectionId, workOrderPreconfiguredReasonServerId);
            }, taskName);
        }

        #endregion

        #region Save

        public async Task<Notification> SaveDownloadedWorkOrderPreconfiguredReasonsAsync(int userProfileConnectionId, List<LookupWorkOrderPreconfiguredReason> records)
        {
            var taskName = $"{nameof(SyncLookupWorkOrderPreconfiguredReasonDownloadsRepository)}: Delete reason";
            return await RunRepositoryTaskAsync(connection =>
            {
                // The connection id is stamped onto every record before statements are built, so
                // inserts and updates carry it.
                records.SetUserProfileConnectionId(userProfileConnectionId);
                var existingRecordIds = FetchExistingRecordIds(connection, userProfileConnectionId, records.Select(x => x.ServerId).ToList());

                // The records are split by whether their ServerId is already stored. For example,
                // incoming ServerIds 5, 7 and 9 with 7 stored give inserts for 5 and 9 and an
                // update for 7.
                var inserts = _builder.CreateInsertStatements(records.Where(x => !existingRecordIds.Contains(x.ServerId)).ToList());
                var updates = _builder.CreateUpdateStatements(records.Where(x => existingRecordIds.Contains(x.ServerId)).ToList());

                // All inserts run before any update, and the savepoint is released only after both
                // loops finish.
                var savePoint = connection.SaveTransactionPoint();
                foreach (var insert in inserts)
                {
                    connection.Execute(insert.Statement, insert.Parameters);
                }

                foreach (var update in updates)
                {
                    connection.Execute(update.Statement, update.Parameters);
                }
                connection.Release(savePoint);
            }, taskName);
        }

        #endregion

        #region Helpers

        private HashSet<long> FetchExistingRecordIds(IDbConnection connection, int userProfileConnectionId, List<long> ids)
        {
            // The ids are longs written straight into the SQL text, so [5, 7] becomes "IN (5,7)".
            // Only the connection id is bound as a parameter.
            var sqlForExisting = "SELECT ServerId FROM LookupWorkOrderPreconfiguredReasons WHERE (UserProfileConnectionId = ?) AND (ServerId IN (" + string.Join(",", ids) + "))";
            // Only the ServerId column is selected and read. The HashSet gives the Save filters
            // fast lookups.
            var existingRecordsIds = connection.Query<LookupWorkOrderPreconfiguredReason>(sqlForExisting, userProfileConnectionId).Select(sm => sm.ServerId);
            return new HashSet<long>(existingRecordsIds);
        }

        #endregion

    }

}
