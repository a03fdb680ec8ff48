/*
 * Runs data migrations relative to the last migration id passed in.
 */
namespace VelnoVel.Mobile.WorkManager.Database
{
    public interface IDatabaseMigration
    {
        void RunMigrations(int lastMigrationId);
    }
}
