/*
 * Brings an existing database up to the newest schema by running, on one connection, every
 * registered migration whose id is above the stored one. It records each id as soon as its
 * migration finishes, then clears stored sync profile URLs if anything ran.
 */
namespace VelnoVel.Mobile.WorkManager.Database
{
    using VelnoVel.Mobile.Core;
    using static VelnoVel.Mobile.Core.Mxp;
    using VelnoVel.Mobile.Plugins.Storage;
    using SQLite;
    using System;
    using System.Linq;

    public class DatabaseMigration : IDatabaseMigration
    {
        private readonly IDatabaseMigrationRepository _databaseMigrationRepository;

        private readonly IDataMigrationRegistry _dataMigrationRegistry;

        private readonly IDbStore _dbStore;

        public DatabaseMigration(IDataMigrationRegistry dataMigrationRegistry, IDatabaseMigrationRepository databaseMigrationRepository, IDbStore dbStore)
        {
            _dataMigrationRegistry = dataMigrationRegistry;
            _databaseMigrationRepository = databaseMigrationRepository;
            _dbStore = dbStore;
        }

        public void RunMigrations(int lastMigrationId)
        {
            // With a stored id of 15, only migrations 16 and 17 are selected; a stored id at or
            // above the latest selects none.
            var migrationsToRun = _dataMigrationRegistry.Migrations.Where(x => x.MigrationId > lastMigrationId).ToList();
            // Stays -1 in the log if the failure happens before any migration starts.
            var lastIdAttempted = -1;


            try
            {
                using (var connection = _dbStore.CreateConnection())
                {
                    foreach (var migration in migrationsToRun)
                    {
                        lastIdAttempted = migration.MigrationId;
                        migration.RunMigration(connection);

                        // Persisting after each step means a failure in migration N leaves N-1
                        // stored, so the next start resumes at N.
                        _databaseMigrationRepository.PersistLastMigrationId(connection, migration.MigrationId);

                        Logger.Info("Database Migrated to Id {0}", migration.MigrationId);
                    }

                    // if the migration runs on a column, and it changes, the profile connection url might not be applicable anymore.
                    if (migrationsToRun.Count > 0)
                    {
                        _databaseMigrationRepository.ClearSyncProfileUrl(connection);
                    }
                }
            }
            catch (SQLiteException ex)
            {
                Logger.Error(ex, "Failed to migrate to Id {0}. Exception: {1}", lastIdAttempted, ex.Message);
                throw;
            }
        }
    }
}
