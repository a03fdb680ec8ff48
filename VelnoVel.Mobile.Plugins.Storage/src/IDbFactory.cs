using VelnoVel.Mobile.Core.Platform;
using SQLite;

namespace VelnoVel.Mobile.Plugins.Storage
{
    /// <summary>
    /// Provides a means to create a database connection - on a per platform basis.
    /// </summary>
    public interface IDbFactory
    {
        /// <summary>
        /// Blocks until the previous connection is disposed.
        /// </summary>
        IDbConnection CreateConnection(SQLiteDbSettings settings, string callingMethodName = null);
    }
}
