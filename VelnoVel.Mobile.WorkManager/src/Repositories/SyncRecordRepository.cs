/*
 * Persists outbound sync records through the caller's or a task-provided connection. Each record
 * is a SyncRecords row plus a separate content row that holds its
 * HttpSyncEntityBatchChangeContainer serialized as JSON. Save inserts both rows under a savepoint
 * and rolls both back on failure. Fetch methods select record rows with a builder query and then
 * load and deserialize each record's content with its own scalar query. Delete looks up the record
 * first and removes its SyncRecords row only when it exists.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using VelnoVel.Core;
using VelnoVel.Core.Net.Http.Formatting;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories.Builders;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public class SyncRecordRepository : RepositoryBase, ISyncRecordRepository
    {
        private readonly SyncRecordSqlBuilder _sqlBuilder = new SyncRecordSqlBuilder();

        public SyncRecordRepository(IDbStore dbStore) : base(dbStore)
        {
        }

        #region Save

        /// <summary>
        /// Only new records with content may be saved. A record with an Id and null Content gets
        /// both messages, and nothing is written unless the notification stays valid.
        /// </summary>
        public Notification Save(IDbConnection connection, SyncRecord syncRecord)
        {
            var results = new Notification();

            if (syncRecord.Id.HasValue)
            {
                results.Add(new NotificationItem("Update not allowed for SyncRecord. You can only insert a new record."));
            }

            if (syncRecord.Content == null)
            {
                results.Add(new NotificationItem("Content not specified. You can only save a sync record with content"));
            }

            if (results.IsValid())
            {
                var taskName = $"{nameof(GetType)}: Save sync record: {syncRecord.GetPath()}";
                results.AddRange(RunRepositoryTaskOnCurrentThread(() =>
                {
                    // Save the transaction point so that if something fails
                    // we can rollback the database to its previous state.
                    var savePoint = connection.SaveTransactionPoint();
                    try
                    {
                    // Insert the entry
                    var result = _sqlBuilder.BuildInsertStatement(syncRecord);
                    connection.Execute(result.Statement, result.Parameters);
                    // The key is read on the same connection right after the insert, so it is the
                    // new row's id. The content row is then tied to that id.
                    syncRecord.Id = connection.GetAutoIncrementPrimaryKey("SyncRecords");

                    // Save the content
                    var sContent = Serialize(syncRecord.Content);
                    // The content is kept as JSON in its own row keyed by the new record id.
                    var resultContent = _sqlBuilder.BuildInsertStatementForContent(syncRecord.Id.Value, sContent);
                    connection.Execute(resultContent.Statement, resultContent.Parameters);

                    // All done -- release the savepoint
                    connection.Release(savePoint);
                    }
                    catch
                    {
                        // Rolling back to the savepoint undoes both inserts. Clearing Id keeps the
                        // record from looking saved, and rethrowing passes the failure on to the
                        // task wrapper.
                        connection.RollbackTo(savePoint);
                        syncRecord.Id = null;
                        throw;
                    }
                }, taskName));
            }

            return results;
        }

        #endregion

        #region Delete

        /// <summary>
        /// If no record has this id, nothing is deleted and no error is raised.
        /// </summary>
        public Notification Delete(IDbConnection connection, int syncRecordId)
        {
            var taskName = $"{nameof(GetType)}: Delete sync record with Id={syncRecordId}";
            return RunRepositoryTaskOnCurrentThread(() => { DeleteSyncRecord(connection, syncRecordId); }, taskName);
        }

        #endregion

        #region Fetch

        public List<SyncRecord> Fetch(IDbConnection connection, int workOrderId, Notification results)
        {
            var taskName = $"{nameof(GetType)}: Fetch sync records for workOrderId={workOrderId}";
            return RunRepositoryTaskOnCurrentThread(notification =>
            {
                var sql = _sqlBuilder.BuildSelectByWorkOrderId(workOrderId);
                return FetchSyncRecords(connection, sql);
            }, results, taskName);
        }

        /// <summary>
        /// Unlike FetchAll, this runs on a connection supplied by the async task runner rather than
        /// on a caller's connection.
        /// </summary>
        public async Task<List<SyncRecord>> FetchAllAsync(int userProfileConnectionId, Notification results)
        {
            string taskName = $"{nameof(GetType)}: Fetch all sync record packages";
            return await RunRepositoryTaskAsync((connection,notification) =>
            {
                var sql = _sqlBuilder.BuildSelectByUserProfileConnectionId(userProfileConnectionId);
                return FetchSyncRecords(connection, sql);
            }, results, taskName);
        }

        /// <summary>
        /// Uses the caller's connection, so the read sees that connection's current state,
        /// including uncommitted work.
        /// </summary>
        public List<SyncRecord> FetchAll(IDbConnection connection, int userProfileConnectionId, Notification results)
        {
            string taskName = $"{nameof(GetType)}: Fetch all sync record packages";
            return RunRepositoryTaskOnCurrentThread(notification =>
            {
                var sql = _sqlBuilder.BuildSelectByUserProfileConnectionId(userProfileConnectionId);
                return FetchSyncRecords(connection, sql);
            }, results, taskName);
        }

        private List<SyncRecord> FetchSyncRecords(IDbConnection connection, SqlBuilderResult sql)
        {
            var syncRecords = connection.Query<SyncRecord>(sql.Statement, sql.Parameters);
            // The ordering only sets the order in which content is loaded. The returned list is
            // the query result itself, filled in place, so it keeps the query's row order.
            foreach (var syncRecord in syncRecords.OrderBy(x => x.WorkOrderId).ThenBy(x => x.Id))
            {
                // Each record costs one extra query. Id.Value is read without a check because
                // every row comes from the table.
                var sqlContent = _sqlBuilder.BuildSelectContent(syncRecord.Id.Value);
                var content = connection.ExecuteScalar<string>(sqlContent.Statement, sqlContent.Parameters);
                var payload = Deserialize(content);
                syncRecord.Content = payload;
            }
            return syncRecords;
        }

        #endregion

        #region Helpers

        private void DeleteSyncRecord(IDbConnection connection, int syncRecordId)
        {
            // Get the current entry
            var sql = _sqlBuilder.BuildSelectBySyncRecordId(syncRecordId);
            var syncRecords = connection.Query<SyncRecord>(sql.Statement, sql.Parameters);

            // Now delete it
            if (syncRecords.Count > 0)
            {
                var savePoint = connection.SaveTransactionPoint();
                connection.Execute("DELETE FROM SyncRecords WHERE Id = ?", syncRecords[0].Id);
                connection.Release(savePoint);
            }
        }

        private string Serialize(HttpSyncEntityBatchChangeContainer content)
        {
            return JsonConvert.SerializeObject(content);
        }

        /// <summary>
        /// Reverses Serialize, rebuilding the container from the stored JSON.
        /// </summary>
        private HttpSyncEntityBatchChangeContainer Deserialize(string content)
        {
            return JsonConvert.DeserializeObject<HttpSyncEntityBatchChangeContainer>(content);
        }

        #endregion

    }

}
