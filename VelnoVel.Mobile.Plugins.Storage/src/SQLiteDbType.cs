/*
 * Chooses whether the SQLite database is stored in a file or kept only in memory.
 */
namespace VelnoVel.Mobile.Plugins.Storage
{
    public enum SQLiteDbType
    {
        File,
        InMemory
    }
}
