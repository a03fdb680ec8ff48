/*
 * Opens the SQLite file store and decides between building a fresh database and migrating an
 * existing one, based on whether a last migration id is stored.
 */
namespace VelnoVel.Mobile.WorkManager.Database
{
    using static VelnoVel.Mobile.Core.Mxp;
    using VelnoVel.Mobile.Plugins.Storage;
    using System;

    public class DatabaseSetup : IDatabaseSetup
    {
        private readonly IDatabaseMigration _databaseMigration;

        private readonly IDatabaseMigrationRepository _databaseMigrationRepository;

        private readonly IDbStore _dbStore;

        public DatabaseSetup(IDbStore dbStore, IDatabaseMigrationRepository databaseMigrationRepository, IDatabaseMigration databaseMigration)
        {
            _dbStore = dbStore;
            _databaseMigrationRepository = databaseMigrationRepository;
            _databaseMigration = databaseMigration;
        }

        public void SetupDatabase(string databaseFileName)
        {
            try
            {
                var settings = SQLiteDbSettings.FileStore(databaseFileName);
                _dbStore.Open(settings);

                int? lastMigrationId;
                using (var cnn = _dbStore.CreateConnection())
                {
                    lastMigrationId = _databaseMigrationRepository.FetchLastMigrationId(cnn);

                    // No stored id is taken to mean a new database; it is created on this
                    // connection and migrations are skipped entirely.
                    if (!lastMigrationId.HasValue)
                    {
                        this.CreateNewDatabase(cnn);
                        return;
                    }
                }

                // Runs after the using block has disposed the setup connection, since
                // RunMigrations opens its own.
                _databaseMigration.RunMigrations(lastMigrationId.Value);
            }
            catch (Exception ex)
            {
                Logger.Fatal(ex, "Error on setting up database");
                // Every failure, including the SQLiteException rethrown by RunMigrations, is
                // logged as fatal and rewrapped, so callers only see DbStoreException with the
                // cause as its inner exception.
                throw new DbStoreException("Error on setting up db. See inner exception for details", ex);
            }
        }

        private void CreateNewDatabase(IDbConnection cnn)
        {
            IoC.Resolve<IDatabaseCreation>().CreateDatabase(cnn);
        }
    }
}
