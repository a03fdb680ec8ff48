using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.Plugins.Storage
{
    /// <summary>
    /// Provides access to all the databases within the current installation. We only
    /// work with one database, so the easiest implementation is for this interface
    /// to expose the function and properties of the single database we are working with.
    /// </summary>
    public interface IDbStore : IDisposable
    {
        /// <summary>
        /// To restore a database, it must get closed (aka disposed). To restore do the following:
        /// 
        /// 1. Close the database connection
        /// 2. Start the task with backupName
        /// 3. On complete of task then open a new database connection
        /// 
        /// </summary>
        /// <param name="backupName">The name of the database, with extension, from which the database is being restored from.</param>
        Task RestoreAsync(string backupName);
        
        /// <summary>
        /// This is a blocking task, which creates the backup. The details on how this is performed with
        /// SQLite can be found here.
        /// 
        /// https://www.sqlite.org/backup.html
        /// </summary>
        string Backup(IDbConnection connection);
      
        /// <summary>
        /// Close the database connection
        /// </summary>
        void Close();

        /// <summary>
        /// Use to open the file system database
        /// </summary>
        void Open(IDbSettings settings);
        
        /// <summary>
        /// Everything required to perform CRUD and to custom open and close database connection settings.
        /// </summary>
        IDbManagement Manage();

        /// <summary>
        /// Opens the normal read-write database
        /// </summary>
        IDbConnection CreateConnection([CallerMemberName] string callingMethodName = null);
    }
}
