/*
 * Reads and writes the stored migration id in the DatabaseMigration table, and clears sync profile
 * URLs after a schema change.
 */
namespace VelnoVel.Mobile.WorkManager.Database
{
    using VelnoVel.Mobile.Plugins.Storage;
    using System.Globalization;

    public class DatabaseMigrationRepository : IDatabaseMigrationRepository
    {
        private const string TableName = "DatabaseMigration";

        public int? FetchLastMigrationId(IDbConnection cnn)
        {
            // Null, meaning no id is recorded, covers both a missing table and an empty one;
            // otherwise the first row's value is read.
            if (cnn.TableExists(TableName) && cnn.AnyRecords(TableName))
            {
                return cnn.ExecuteScalar<int>(string.Format(CultureInfo.InvariantCulture, "SELECT LastMigrationId FROM {0}", TableName));
            }

            return null;
        }

        public void PersistLastMigrationId(IDbConnection cnn, int migrationId)
        {
            // There is no WHERE clause, so every row is updated, and an empty table is left
            // unchanged.
            cnn.Execute(
                string.Format(CultureInfo.InvariantCulture, "UPDATE {0} SET LastMigrationId = ?;", TableName), migrationId);
        }

        public void ClearSyncProfileUrl(IDbConnection cnn)
        {
            var syncTokenResetSql = "UPDATE UserProfileConnections SET SyncProfileUrl = NULL;";

            cnn.Execute(syncTokenResetSql);
        }
    }
}
