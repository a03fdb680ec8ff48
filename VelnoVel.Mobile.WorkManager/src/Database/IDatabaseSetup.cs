/*
 * Prepares the database, given only its file name.
 */
namespace VelnoVel.Mobile.WorkManager.Database
{
    public interface IDatabaseSetup
    {
        void SetupDatabase(string databaseFileName);
    }
}
