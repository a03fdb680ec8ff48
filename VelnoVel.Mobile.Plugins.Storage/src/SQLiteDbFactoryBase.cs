using System.Threading;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Core.Platform;
using SQLite;
using SQLitePCL;
using System;
using System.Diagnostics.Contracts;
using System.IO;

namespace VelnoVel.Mobile.Plugins.Storage
{
    /// <summary>
    /// Provides a base implementation for all platforms.
    /// </summary>
    public abstract class SQLiteDbFactoryBase : IDbFactory
    {
        /// <summary>
        /// Supplies the default folder for file databases that were given no path.
        /// </summary>
        private IFileSystem FileSystem { get; set; }

        // lock to ensure we only create ONE connection - there should NEVER be more than one instance at a time
        private readonly AutoResetEvent _connectionLock = new AutoResetEvent(true);

        /// <summary>
        /// The URI form with shared cache lets connections in this process see the same in-memory
        /// database.
        /// </summary>
        private const string InMemoryDatabase = "file::memory:?cache=shared";

        /// <summary>
        /// Holds the in-memory database open between connections; SQLite drops it when its last
        /// connection closes.
        /// </summary>
        private SQLiteConnection _inMemoryHolder;

        /// <summary>
        /// Create an abstract SQLiteFactory
        /// </summary>
        protected SQLiteDbFactoryBase(IFileSystem fileSystem)
        {
            Check.ArgumentNotNull(fileSystem, "fileSystem");

            this.FileSystem = fileSystem;

            // Prepare SQLite driver
            Batteries.Init();

            // sqlite3_config only succeeds while the engine is shut down, so the order shutdown,
            // configure, initialize must be kept.
            Shutdown();
            // Serialized mode lets one handle be used from several threads with SQLite doing the
            // locking.
            raw.sqlite3_config(raw.SQLITE_CONFIG_SERIALIZED);
            // URI file names, so the in-memory name below opens memory rather than a file of that name.
            raw.sqlite3_config(raw.SQLITE_CONFIG_URI, 1);
            Initialize();
        }

        private SQLiteConnection Create(string dbPath, SQLiteDbSettings settings)
        {
            var result = new SQLiteConnection(dbPath, settings.OpenFlags, settings.StoreDateTimeAsTicks) { BusyTimeout = settings.BusyTimeout };
            return result;
        }

        /// <summary>
        /// Shuts down the SQLite engine
        /// </summary>
        protected virtual void Shutdown()
        {
            raw.sqlite3_shutdown();
        }

        /// <summary>
        /// Initializes the SQlite engine
        /// </summary>
        protected virtual void Initialize()
        {
            raw.sqlite3_initialize();
        }

        /// <summary>
        /// Blocks until any earlier connection is disposed; a caller that never disposes stalls
        /// every later caller.
        /// </summary>
        public IDbConnection CreateConnection(SQLiteDbSettings settings, string callingMethodName)
        {
            Check.Assert<ArgumentException>(settings != null, () => "SQLiteDbSettings not provided");

            SQLiteDbConnection result = null;

            // lock so only one person can open a connection and then we release it
            if (this._connectionLock.WaitOne())
            {
                // This writes the default path back into the caller's settings object, so later
                // calls with the same object reuse it.
                if (settings.DbType == SQLiteDbType.File && settings.DatabasePath == null)
                    settings.DatabasePath = this.FileSystem.LocalStorage.Path;


                SQLiteConnection connection;
                try
                {
                    connection = CreateSqliteConnection(settings);
                }
                catch
                {
                    this._connectionLock.Set();
                    throw;
                }

                // The lambda captures result, which is assigned before the callback can ever run
                // from Dispose.
                result = new SQLiteDbConnection(connection, () =>
                    {
                        this._connectionLock.Set();

                        Logger.Trace("Storage: Connection [{0}] for [{1}] - Lock released", result.GetHashCode(), callingMethodName);
                    });

                // SQLite turns foreign key enforcement off for each new connection, so it must be
                // enabled on every open.
                result.Execute("PRAGMA foreign_keys = ON");

                Logger.Trace("Storage: Connection [{0}] created for [{1}] - Lock acquired.", result.GetHashCode(), callingMethodName);
            }

            return result;
        }

        private SQLiteConnection CreateSqliteConnection(SQLiteDbSettings settings)
        {
            // The in-memory name is used unless InMemory is false; DatabaseName and DatabasePath
            // are then ignored.
            var databaseName = InMemoryDatabase;

            if (settings.InMemory == false)
            {
                databaseName = Path.Combine(settings.DatabasePath, settings.DatabaseName);
            }
            else if (_inMemoryHolder == null)
            {
                _inMemoryHolder = this.Create(databaseName, settings);
            }

            var result = this.Create(databaseName, settings);
            return result;
        }
    }
}
