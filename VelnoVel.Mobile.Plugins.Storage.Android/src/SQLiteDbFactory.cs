/*
 * Android SQLite factory that adds nothing beyond handing the file system to SQLiteDbFactoryBase.
 */
using VelnoVel.Mobile.Core.Platform;


namespace VelnoVel.Mobile.Plugins.Storage
{
    public class SQLiteDbFactory : SQLiteDbFactoryBase
    {
        public SQLiteDbFactory(IFileSystem fileSystem)
            : base(fileSystem)
        {
        }
    }
}
