/*
 * A data migrator that also carries an int MigrationId to identify it among the migrations.
 */
namespace VelnoVel.Mobile.WorkManager.Database
{
    public interface IIndexedDataMigrator : IDataMigrator
    {
        int MigrationId { get; }
    }
}
