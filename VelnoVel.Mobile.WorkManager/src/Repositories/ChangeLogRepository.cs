/*
 * Keeps each work order's pending change log in SQLite and rebuilds it whenever an entry is saved.
 * A save reads the work order's effective mobile status and asks WorkOrderStatusValidator whether
 * the change is allowed. It then merges the new entry into the stored list in memory through
 * CreateChangeLog and MergeDocumentChanges. The shared ChangeLogBuilder turns the merged list into
 * insert statements, which replace every stored row for that work order inside a savepoint.
 * Fetches add the server id of any preconfigured reason through a left join, so entries without a
 * reason still come back.
 */
#region

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories.Builders;

#endregion

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public class ChangeLogRepository : RepositoryBase, IChangeLogRepository
    {
        public static class SqlConstants
        {
            public const string SqlDeleteFromWorkOrderChangeLog = @"
DELETE FROM WorkOrderChangeLog 
 WHERE (WorkOrderId = ?)";

            public const string SqlDeleteSpecificEntryFromWorkOrderChangeLog = @"
DELETE FROM WorkOrderChangeLog 
 WHERE (WorkOrderId = ?) AND (SnapshotId = ?)";

            public const string SqlFetchChangeLog = @"
SELECT 
    cl.*, 
    PR.ServerId as PreconfiguredReasonServerId
FROM 
    WorkOrderChangeLog cl 
        JOIN WorkOrders w ON w.Id = cl.WorkOrderId
            LEFT OUTER JOIN WorkOrderOfflineState wo ON wo.WorkOrderId = w.Id
    LEFT OUTER JOIN LookupWorkOrderPreconfiguredReasons PR ON (PR.Id = PreconfiguredReasonId) 
WHERE 
    w.UserProfileConnectionId = ?
ORDER BY 
    cl.Id";

            public const string SqlFetchWorkOrderChangeLog = @"
SELECT 
    WC.*,
    PR.ServerId as PreconfiguredReasonServerId 
FROM 
    WorkOrderChangeLog WC
    LEFT OUTER JOIN LookupWorkOrderPreconfiguredReasons PR ON (PR.Id = PreconfiguredReasonId) 
WHERE 
    (WC.WorkOrderId = ?) 
ORDER BY 
    WC.Id";

            public const string SqlFetchWorkOrderMobileStatus = @"
SELECT CASE 
         WHEN s.WorkOrderId IS NULL THEN w.MobileStatus 
       ELSE s.MobileStatus
       END
  FROM WorkOrders w
  LEFT JOIN WorkOrderOfflineState s ON s.WorkOrderId = w.Id
 WHERE (w.Id = ?)";
        }

        /// <summary>
        /// A single builder instance per repository, reused by every save.
        /// </summary>
        private readonly ChangeLogBuilder _builder = new ChangeLogBuilder();

        public ChangeLogRepository(IDbStore dbStore) : base(dbStore)
        {
        }

        public List<WorkOrderChangeLogEntry> CreateChangeLog(List<WorkOrderChangeLogEntry> existingEntries,
            WorkOrderChangeLogEntry newEntry)
        {
            // The copy leaves existingEntries unchanged, because MergeDocumentChanges searches
            // that original list while removing from this one.
            var updatedEntries = new List<WorkOrderChangeLogEntry>(existingEntries);

            // A non-repeatable change replaces an earlier one: only the first entry that IsMatch
            // accepts is removed before the new entry is appended.
            if (!newEntry.Change.IsRepeatableChange())
            {
                var match = updatedEntries.FirstOrDefault(x => x.IsMatch(newEntry));

                if (match != null)
                    updatedEntries.Remove(match);
            }

            updatedEntries.Add(newEntry);

            MergeDocumentChanges(existingEntries, updatedEntries, newEntry);

            // Ids are cleared so no rebuilt entry keeps the row id it was read with;
            // SaveWorkOrderChangeLogEntry writes the whole list back after deleting the old rows.
            foreach (var entry in updatedEntries)
                entry.Id = null;

            // OrderBy is stable, so entries with equal Change keep their list order, and the new
            // entry follows older entries of the same type.
            return updatedEntries.OrderBy(x => x.Change).ToList();
        }

        public void DeleteWorkOrderChangeLogEntry(IDbConnection connection, WorkOrderChangeLogEntry entry)
        {
            const string cmd = @"
DELETE FROM WorkOrderChangeLog 
 WHERE (WorkOrderId = ?) AND (SnapshotId = ?)";

            // Removes every row that matches both the work order and the snapshot id; no match
            // leaves the table unchanged.
            connection.Execute(cmd, entry.WorkOrderId, entry.SnapshotId);
        }

        public List<WorkOrderChangeLogEntry> FetchChangeLog(IDbConnection connection, int userProfileConnectionId)
        {
            const string cmd = @"
SELECT 
    cl.*, 
    PR.ServerId as PreconfiguredReasonServerId
FROM 
    WorkOrderChangeLog cl 
        JOIN WorkOrders w ON w.Id = cl.WorkOrderId
            LEFT OUTER JOIN WorkOrderOfflineState wo ON wo.WorkOrderId = w.Id
    LEFT OUTER JOIN LookupWorkOrderPreconfiguredReasons PR ON (PR.Id = PreconfiguredReasonId) 
WHERE 
    w.UserProfileConnectionId = ?
ORDER BY 
    cl.Id";

            try
            {
                // The inner join keeps only change log rows whose work order belongs to this user
                // profile connection, ordered by row Id.
                var entries = connection.Query<WorkOrderChangeLogEntry>(cmd, userProfileConnectionId);
                return entries;
            }
            catch (SQLite.SQLiteException ex)
            {
                // SQLite errors are logged here and then rethrown wrapped in DbStoreException.
                Logger.Error(ex, "ChangeLog Repository: Fetch Change Log failed.");
                throw new DbStoreException(ex);
            }
        }

        public List<WorkOrderChangeLogEntry> FetchWorkOrderChangeLog(IDbConnection connection, int workOrderId)
        {
            const string cmd = @"
SELECT 
    WC.*,
    PR.ServerId as PreconfiguredReasonServerId 
FROM 
    WorkOrderChangeLog WC
    LEFT OUTER JOIN LookupWorkOrderPreconfiguredReasons PR ON (PR.Id = PreconfiguredReasonId) 
WHERE 
    (WC.WorkOrderId = ?) 
ORDER BY 
    WC.Id";

            try
            {
                var entries = connection.Query<WorkOrderChangeLogEntry>(cmd, workOrderId);
                return entries;
            }
            catch (SQLite.SQLiteException ex)
            {
                Logger.Error(ex, "ChangeLog Repository: Fetch WorkOrder Change Log failed.");
                throw new DbStoreException(ex);
            }
        }

        public async Task<List<WorkOrderChangeLogEntry>> FetchWorkOrderChangeLogAsync(int workOrderId)
        {
            // The synchronous fetch runs on the thread pool with its own connection, which is
            // disposed once the list is read.
            return await Task.Run(() =>
            {
                using (var connection = DbStore.CreateConnection(nameof(FetchWorkOrderChangeLogAsync)))
                {
                    return FetchWorkOrderChangeLog(connection, workOrderId);
                }
            }).ConfigureAwait(false);
        }

        public bool HasWorkOrderChanges(IDbConnection connection, int workOrderId)
        {
            const string query = @"SELECT EXISTS(SELECT 1 from WorkOrderChangeLog WHERE WorkOrderId = ?)";

            // EXISTS yields 0 or 1, which is read as a bool.
            return connection.ExecuteScalar<bool>(query, workOrderId);
        }

        public bool SaveWorkOrderChangeLogEntry(IDbConnection connection,
            WorkOrderChangeLogEntry newEntry,
            VelnoVel.Core.Notification results)
        {
            const string cmd = @"
SELECT CASE 
         WHEN s.WorkOrderId IS NULL THEN w.MobileStatus 
       ELSE s.MobileStatus
       END
  FROM WorkOrders w
  LEFT JOIN WorkOrderOfflineState s ON s.WorkOrderId = w.Id
 WHERE (w.Id = ?)";

            // The offline state's status wins when such a row exists; otherwise the work order's
            // own status is used. For example, a work order stored with one status but an offline
            // state holding another is checked against the offline one.
            var workOrderState = (MobileStatus)connection.ExecuteScalar<int>(cmd, newEntry.WorkOrderId);
            // When the validator refuses, the method returns before any fetch or write, and the
            // outcome is reported through results.
            if (!WorkOrderStatusValidator.CanSaveChangeLogEntry(workOrderState, newEntry.Change, results))
                return results.IsValid();

            try
            {
                var existingEntries = FetchWorkOrderChangeLog(connection, newEntry.WorkOrderId);
                var updatedEntries = CreateChangeLog(existingEntries, newEntry);
                var builderResults = _builder.CreateInsertStatements(updatedEntries);

                // The delete and the inserts run after this savepoint, so a SQLite failure between
                // them is rolled back rather than leaving the log half rewritten.
                var savePoint = connection.SaveTransactionPoint();

                // All rows go, because CreateChangeLog returned the complete replacement list, not
                // just the new entry.
                connection.Execute(
                    @"
DELETE FROM WorkOrderChangeLog 
 WHERE (WorkOrderId = ?)", newEntry.WorkOrderId);

                foreach (var result in builderResults)
                    connection.Execute(result.Statement, result.Parameters);

                connection.Release(savePoint);
            }
            catch (SQLite.SQLiteException ex)
            {
                connection.Rollback();
                Logger.Error(ex, "ChangeLog Repository: Save Work Order Changelog entry - FAILED");
                throw new DbStoreException(ex);
            }

            return results.IsValid();
        }

        /// <summary>
        /// Merges content saves and renames of the same document, matching on DocumentId against
        /// the entries as they were before this save.
        /// </summary>
        private void MergeDocumentChanges(List<WorkOrderChangeLogEntry> existingEntries,
            List<WorkOrderChangeLogEntry> updatedEntries, WorkOrderChangeLogEntry newEntry)
        {
            if (newEntry.Change == ChangeType.SaveDocumentContent)
            {
                // Saving content of a document that already has a pending rename removes that
                // rename, so only the content save remains queued for it.
                var match = existingEntries.FirstOrDefault(x =>
                    x.DocumentId == newEntry.DocumentId && x.Change == ChangeType.RenameDocument);

                if (match != null)
                    updatedEntries.Remove(match);
            }

            if (newEntry.Change == ChangeType.RenameDocument)
            {
                // A rename arriving while a content save is pending for the same document is
                // dropped, and the existing content save entry is kept.
                var match = existingEntries.FirstOrDefault(x =>
                    x.DocumentId == newEntry.DocumentId && x.Change == ChangeType.SaveDocumentContent);

                if (match != null)
                    updatedEntries.Remove(newEntry);
            }
        }
    }
}
