/*
 * Reads and stores the last migration id through a connection; the read returns int?, so it can
 * yield no id at all, and ClearSyncProfileUrl is a separate call.
 */
using VelnoVel.Mobile.Plugins.Storage;

namespace VelnoVel.Mobile.WorkManager.Database
{
    public interface IDatabaseMigrationRepository
    {
        int? FetchLastMigrationId(IDbConnection cnn);
        void PersistLastMigrationId(IDbConnection cnn, int migrationId);
        void ClearSyncProfileUrl(IDbConnection cnn);
    }
}
