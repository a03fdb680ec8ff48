/*
 * Provides the shared base for saving downloaded lookup records of type TLookup while keeping
 * their reference copies of type TReference in step. Saving splits the incoming list into inserts
 * and updates, depending on which server ids already exist for the profile, and runs both under
 * one transaction point. After that it loads all reference rows for the profile and merges each
 * one whose lookup differs. It writes those rows back and clears the cached work orders only if at
 * least one changed. Deletion removes a single lookup row by server id. Subclasses call the
 * protected async methods and may override MergeReferenceFromLookup.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Cache;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories.Builders;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public abstract class SyncLookupDownloadRepositoryBase<TLookup, TReference> : SyncDownloadsRepositoryBase
        where TLookup: class, ILookupModel, new()
        where TReference: class, IReferenceModel, new()
    {
        private readonly LookupModelSqlBuilder<TLookup> _lookupModelSqlBuilder = new LookupModelSqlBuilder<TLookup> ();
        private readonly ReferenceModelSqlBuilder _referenceModelSqlBuilder = new ReferenceModelSqlBuilder();
        /// <summary>
        /// This cache is written only when reference rows change, and then only to clear its work
        /// orders.
        /// </summary>
        private readonly IOfflineCache _cache;

        protected SyncLookupDownloadRepositoryBase(IDbStore dbStore, IOfflineCache cache) : base(dbStore)
        {
            _cache = cache;
        }

        protected async Task<Notification> DeleteRecordByServerIdAsync(int userProfileConnectionId, long serverId, string debugMessage)
        {
            return await RunRepositoryTaskAsync(connection => {
                var transactionPoint = connection.SaveTransactionPoint();
                // Only the table name is concatenated into the SQL; the profile and server ids are
                // bound as parameters.
                var sql = "DELETE FROM " + LookupModelMap.GetDatabaseTableName<TLookup>() + " WHERE UserProfileConnectionId = ? AND ServerId = ?";
                connection.Execute(sql, userProfileConnectionId, serverId);
                connection.Release(transactionPoint);
            }, debugMessage);
        }

        protected async Task<Notification> SaveDownloadedLookupRecordsAsync(int userProfileConnectionId, List<TLookup> lookupRecords, string debugMessage)
        {
            // The whole save, including the reference refresh, runs inside one
            // RunRepositoryTaskAsync call.
            return await RunRepositoryTaskAsync(connection => SaveDownloadedLookupModels(connection, userProfileConnectionId, lookupRecords), debugMessage);
        }
        
        private HashSet<long> FetchExistingLookupRecordIdsByServerId(IDbConnection connection, int userProfileConnectionId, List<long> ids)
        {
            // The server ids are joined into the IN list, while the profile id is bound as a
            // parameter.
            var sql = @"SELECT ServerId FROM " + LookupModelMap.GetDatabaseTableName<TLookup>() + @" WHERE (UserProfileConnectionId = ?) AND (ServerId IN (" + string.Join(",", ids) + @"))";
            // Rows are read as TLookup, but only ServerId is selected, so only that property is
            // used.
            return new HashSet<long>(connection.Query<TLookup>(sql, userProfileConnectionId).Select(sm => sm.ServerId));
        }
        
        private Dictionary<long, TReference> FetchReferenceDataByServerId(IDbConnection connection, int userProfileConnectionId)
        {
            var tableName = ReferenceModelMap.GetDatabaseTableName<TReference>();
            // All reference rows for the profile are loaded, not just those matching the
            // downloaded lookups.
            var sql = $@"SELECT * FROM {tableName} WHERE UserProfileConnectionId = ?";
            var referenceRecords = connection.Query<TReference>(sql, userProfileConnectionId);
            var byServerId = new Dictionary<long, TReference>();
            foreach (var record in referenceRecords) {
                // The indexer overwrites, so a later row with the same ServerId replaces an
                // earlier one instead of throwing.
                byServerId[record.ServerId] = record;
            }
            return byServerId;
        }

        /// <summary>
        /// This hook lets subclasses change how a lookup is copied into its reference row; by
        /// default it delegates to the reference model's Merge.
        /// </summary>
        protected virtual void MergeReferenceFromLookup(TReference referenceRecord, TLookup lookupRecord)
        {
            referenceRecord.Merge(lookupRecord);
        }

        /// <summary>
        /// The reference data for downloaded work orders contains cached lookup data. 
        /// We only cache a copy of the lookup, which is why we need to refresh the
        /// reference data when the lookup data changes.
        /// </summary>
        private void RefreshWorkOrderReferences(IDbConnection connection, int userProfileConnectionId, List<TLookup> lookupRecords)
        {
            var existingReferenceRecordsByServerId = FetchReferenceDataByServerId(connection, userProfileConnectionId);
            var referencesToUpdate = new List<TReference>();
            foreach (var lookupRecord in lookupRecords) {
                TReference referenceRecord;
                // Lookups with no cached reference copy are skipped.
                if (!existingReferenceRecordsByServerId.TryGetValue(lookupRecord.ServerId, out referenceRecord)) {
                    continue;
                }
                // Unchanged references are left out, so no statement is issued for them.
                if (referenceRecord.IsDifferent(lookupRecord)) {
                    MergeReferenceFromLookup(referenceRecord, lookupRecord);
                    referencesToUpdate.Add(referenceRecord);
                }
            }
            // Returning here also skips clearing the cache when nothing changed.
            if (referencesToUpdate.Count <= 0) {
                return;
            }
            foreach (var sql in _referenceModelSqlBuilder.CreateReferenceDataUpdateStatements(referencesToUpdate)) {
                connection.Execute(sql.Statement, sql.Parameters);
            }
            // The whole work order cache is dropped so later reads are rebuilt from the updated
            // reference rows.
            _cache.WorkOrders.Clear();
        }

        private Notification SaveDownloadedLookupModels(IDbConnection connection, int userProfileConnectionId, List<TLookup> lookupRecords)
        {
            // The profile id is stamped on every record before the statements are built, so
            // inserted and updated rows carry it.
            lookupRecords.SetUserProfileConnectionId(userProfileConnectionId);
            var existingRecordIds = FetchExistingLookupRecordIdsByServerId(connection, userProfileConnectionId, lookupRecords.Select(x => x.ServerId).ToList());
            // For example, incoming server ids 5, 6 and 7 with {6} already stored give inserts for
            // 5 and 7 and an update for 6.
            var recordsToInsert = _lookupModelSqlBuilder.CreateInsertStatements(lookupRecords.Where(x => existingRecordIds.Contains(x.ServerId) == false).ToList());
            var recordsToUpdate = _lookupModelSqlBuilder.CreateUpdateStatements(lookupRecords.Where(x => existingRecordIds.Contains(x.ServerId)).ToList());
            // Statements are built before the transaction point, so it covers only their
            // execution.
            var transactionPoint = connection.SaveTransactionPoint();
            foreach (var result in recordsToInsert) {
                connection.Execute(result.Statement, result.Parameters);
            }
            foreach (var result in recordsToUpdate) {
                connection.Execute(result.Statement, result.Parameters);
            }
            connection.Release(transactionPoint);
            // The refresh runs after the transaction point is released and uses the full incoming
            // list, covering both inserted and updated records.
            RefreshWorkOrderReferences(connection, userProfileConnectionId, lookupRecords);
            return Notification.Success();
        }
    }
}
