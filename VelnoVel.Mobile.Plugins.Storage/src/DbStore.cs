namespace VelnoVel.Mobile.Plugins.Storage
{
    using System;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;
    using VelnoVel.Core;
    using Core.Platform;
    using static VelnoVel.Mobile.Core.Mxp;

    /// <summary>
    ///     Database store class that is responsible for opening and closing the store 
    ///     and also creating database connections on demand if it can
    /// </summary>
    public class DbStore : IDbStore, IDisposable
    {
        /// <summary>
        ///     This field is for locking to ensure thread-safety since triggers can run in parallel
        /// </summary>
        private readonly object _createLock = new object();

        /// <summary>
        ///     This field holds the close state of the store
        /// </summary>
        private bool _isClosed = true;

        /// <summary>
        ///     This field holds the lock for the store to block and prevent any open 
        ///     connections while database is being closed/restored/opened
        /// </summary>
        private readonly ManualResetEvent _storeLock = new ManualResetEvent(false);

        /// <summary>
        ///     Creates a new instance of the <see cref="DbStore"/> object
        /// </summary>
        /// <param name="dbFactory">The database factory instance to be used by the store</param>
        public DbStore(IDbFactory dbFactory)
        {
            Check.ArgumentNotNull(dbFactory, nameof(dbFactory));

            DbFactory = dbFactory;
        }

        /// <summary>
        ///     Closes the store by blocking access and all new database connections till 
        ///     the store is open again through <see cref="Open"/> method
        /// </summary>
        public void Close()
        {
            // The event is reset before the closed check, so new connection requests block even
            // when the store is already closed. They stay blocked until Open sets the event again.
            _storeLock.Reset();

            if (_isClosed)
            {
                return;
            }

            // The check is repeated under the lock so that only one caller among parallel ones
            // performs the close.
            lock (_createLock)
            {
                if (_isClosed)
                {
                    return;
                }

                Logger.Info("DbStore: Close. Closing Connections...");

                Settings = null;
                _isClosed = true;

                Logger.Info("DbStore: Close Complete");
            }
        }

        /// <summary>
        ///     Backups up a database of the given connection to a name returned
        /// </summary>
        /// <param name="connection">The connection to backup database of</param>
        /// <returns>The name of the database backup</returns>
        public string Backup(IDbConnection connection)
        {
            return connection.Backup();
        }

        /// <summary>
        ///     Restore the storage database to the provided backup identified by its name
        /// </summary>
        /// <param name="backupName">The database backup name to restore to</param>
        public async Task RestoreAsync(string backupName)
        {
            // Settings is captured first because Close sets Settings to null, and Open needs these
            // same settings to reopen the store.
            var dbSettings = Settings;
            // The file is looked up before Close, while Settings still holds the database name.
            var dbFile = await Platform.FileSystem.LocalStorage.GetFileAsync(Settings.DatabaseName);
            // The backup is looked up before anything changes, so a missing one leaves the
            // database and the open store as they were.
            var backup = await Platform.FileSystem.LocalStorage.GetFileAsync(backupName);

            // Closing first blocks new connections while the database file is deleted and
            // replaced.
            Close();
            await dbFile.DeleteAsync();

            // The backup takes the database file's name, so Open finds the restored data at the
            // same name and path.
            await backup.RenameAsync(dbFile.Name, NameCollisionOption.ReplaceExisting);

            // Reopening sets the store event, which releases callers that blocked in
            // CreateConnection during the restore.
            Open(dbSettings);
        }

        /// <summary>
        ///     Creates a new database connection if the store is open, 
        ///     else returns null if the store is closed or cannot be accessed
        /// </summary>
        /// <param name="callingMethodName">The calling method name that requested the database connection</param>
        /// <returns>The created database connection or null if one cannot be created</returns>
        public IDbConnection CreateConnection([CallerMemberName] string callingMethodName = null)
        {
            return CanAccess() ? DbFactory.CreateConnection(Settings as SQLiteDbSettings, callingMethodName) : null;
        }

        /// <summary>
        ///     Creates a connection to manage the underlying store
        /// </summary>
        /// <returns>The management connection responsible for managing the store</returns>
        public IDbManagement Manage()
        {
            // The "as" cast yields null when the store is closed or the connection is not a
            // SQLiteDbConnection.
            return CreateConnection("Manage") as SQLiteDbConnection;
        }

        /// <summary>
        ///     Opens the store to make it available to open new connections
        /// </summary>
        /// <param name="settings">The database storage settings required to open the store</param>
        public void Open(IDbSettings settings)
        {
            // This unlocked check lets the common case return cheaply. It is repeated inside the
            // lock so that parallel callers open the store only once.
            if (!_isClosed)
            {
                return;
            }

            lock (_createLock)
            {
                if (!_isClosed)
                {
                    return;
                }

                Logger.Info("DbStore: Opening Store [Name={0}, Path={1}]", settings.DatabaseName, settings.DatabasePath);

                Settings = settings;
                _isClosed = false;
                // The event is set only after Settings and the open flag are assigned. Waiters
                // released here then see an open store with its settings.
                _storeLock.Set();

                Logger.Info("DbStore: Opened store [Name={0}]", settings.DatabaseName);
            }
        }

        #region Private Methods

        /// <summary>
        ///     This method waits until the store can be accessed and checks whether it is open
        /// </summary>
        /// <returns>True if the store is open, otherwise false</returns>
        private bool CanAccess()
        {
            // WaitOne without a timeout blocks the caller until Open sets the event. Connection
            // requests made while the store is closed therefore wait rather than fail.
            if (!_storeLock.WaitOne())
            {
                throw new DbStoreException("Db Store is closed");
            }
            return !_isClosed;
        }

        /// <summary>
        ///     Releases managed resource
        /// </summary>
        /// <param name="disposing">the flag whether to disposed or not</param>
        /// <remarks>this doesnt dispose the store it only closes the store to prevent database writes/reads</remarks>
        private void Dispose(bool disposing)
        {
            // Disposing only closes the store, so a later Open can still make it available again.
            if (_isClosed)
            {
                return;
            }

            Close();
        }

        #endregion

        #region Private Properties

        /// <summary>
        ///     Gets or sets the database factory instance used to provide database connections
        /// </summary>
        private IDbFactory DbFactory { get; set; }

        /// <summary>
        ///     Gets or sets the database settings instance used by this store
        /// </summary>
        private IDbSettings Settings { get; set; }

        #endregion

        #region IDisposable

        /// <summary>
        ///     Releases all resources
        /// </summary>
        public void Dispose()
        {
            Dispose(true /* disposing */);
            GC.SuppressFinalize(this);
        }

        #endregion
    }

    /// <summary>
    ///     The database store class representing an exceptional state encountered by the store
    /// </summary>
    public class DbStoreException : Mobile.Core.MxpException
    {
        public DbStoreException() : base() { }
        public DbStoreException(string message, System.Exception innerException) : base(message, innerException) { }
        public DbStoreException(System.Exception exception) : base("Db Store Exception occured", exception) { }
        public DbStoreException(string message) : base(message) { }
        public DbStoreException(string format, params object[] args) : base(format, args) { }
    }
}
