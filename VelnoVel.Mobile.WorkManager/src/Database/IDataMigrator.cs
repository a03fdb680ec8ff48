/*
 * One data migration step, run against a database connection the caller supplies.
 */
using VelnoVel.Mobile.Plugins.Storage;

namespace VelnoVel.Mobile.WorkManager.Database
{
    public interface IDataMigrator
    {
        void RunMigration(IDbConnection cnn);
    }
}
