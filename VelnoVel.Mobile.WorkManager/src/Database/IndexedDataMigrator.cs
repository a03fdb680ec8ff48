/*
 * Pairs a migration step with the numeric id that the registry orders and stores it by.
 * RunMigration simply delegates to the wrapped migrator, which is rejected up front when null.
 */
namespace VelnoVel.Mobile.WorkManager.Database
{
    using VelnoVel.Core;
    using VelnoVel.Mobile.Plugins.Storage;

    public class IndexedDataMigrator : IIndexedDataMigrator
    {
        private readonly IDataMigrator _migrator;

        public IndexedDataMigrator(IDataMigrator migrator, int migrationId)
        {
            Check.ArgumentNotNull(migrator, nameof(migrator));
            _migrator = migrator;
            MigrationId = migrationId;
        }

        public void RunMigration(IDbConnection cnn)
        {
            _migrator.RunMigration(cnn);
        }

        public int MigrationId { get; }
    }
}
