/*
 * Creates the database through a connection the caller supplies.
 */
using VelnoVel.Mobile.Plugins.Storage;

namespace VelnoVel.Mobile.WorkManager.Database
{
    public interface IDatabaseCreation
    {
        void CreateDatabase(IDbConnection dbConnection);
    }
}
