using System.Threading.Tasks;
using VelnoVel.Mobile.Core;
using SQLite;
using System;

namespace VelnoVel.Mobile.Plugins.Storage
{
    /// <summary>
    /// Provides the settings for the SQLite database.
    /// <remarks>
    /// By default the SQLite version uses SQLiteOpenFlags.FullMutex, which means multiple connections in multiple 
    /// threads. However, it looks like this may cause some locking on the database, which results in some asynchronous 
    /// tasks never ending (basically just hanging). By using OpenFlags.ReadWrite it allows us to use one connection. 
    /// This is lowest common denominator but I suggest that a future version should support the SQLiteOpenFlags.PrivateCache 
    /// and SQLiteOpenFlags.SharedCache (and prevent issues with Shared option)
    /// 
    /// NOTE: This is a Jasper 1.0 issue. Jasper 1.5 seems to have resolved this issue.
    /// </remarks>
    /// </summary>
    public class SQLiteDbSettings : IDbSettings
    {
        /// <summary>
        /// The default file policy for SQLite - makes all writes atomic and works well in multithreaded environments.
        /// </summary>
        public const SQLiteOpenFlags OneWriteMultipleReads = SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex;

        /// <summary>
        /// A better approach - uses shared cache for read operations on multiple connections
        /// </summary>
        public const SQLiteOpenFlags OneWriteMultipleReadsWithSharedCache = SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex | SQLiteOpenFlags.SharedCache;

        /// <summary>
        /// Private so instances come only from FileStore or InMemoryStore.
        /// </summary>
        private SQLiteDbSettings()
        {
            // Ticks keep DateTime values sortable as integers; changing this after data exists
            // makes old rows read back wrongly.
            this.StoreDateTimeAsTicks = true;

            // We use FullMutex to prevent multiple threaded writes (which might corrupt the database). This also makes connecting creating and disposing of connections
            // very expensive, as we need to implement synchronisation to make reads and writes connection thread safe.
            this.OpenFlags = OneWriteMultipleReads;
        }

        /// <summary>
        /// A null databasePath is filled in by the factory from local storage when the connection
        /// is opened.
        /// </summary>
        public static SQLiteDbSettings FileStore(string name, string databasePath = null)
        {
            // OpenFlags here repeats the constructor default; Create lets SQLite make the file if
            // it is missing.
            var result = new SQLiteDbSettings
                        {
                            DatabaseName = name,
                            DatabasePath = databasePath,
                            DbType = SQLiteDbType.File,

                            OpenFlags = SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, // creates file

                            InMemory = false,
                            BusyTimeout = new TimeSpan(0, 0, 0, 5) // 5 seconds
                        };

            return result;
        }

        /// <summary>
        /// Create an InMemory database (cache shared across all connections)
        /// </summary>
        public static SQLiteDbSettings InMemoryStore()
        {
            // Name and path stay null because the factory uses the shared in-memory URI instead.
            var result = new SQLiteDbSettings
            {
                DatabaseName = null,
                DatabasePath = null,

                DbType = SQLiteDbType.InMemory,

                OpenFlags = SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, // creates the database

                InMemory = true,
                BusyTimeout = new TimeSpan(0, 0, 0, 5) // 5 seconds
            };

            return result;
        }

        public string DatabaseName { get; private set; }
        public string DatabasePath { get; set; }

        /// <summary>
        /// Sets the busy timeout to specify the minimum number of milliseconds that should 
        /// elapse inside the busy handler from the time SQLITE_BUSY is encountered inside the callback 
        /// to the time the callback returns when SQLITE_BUSY is returned back to the main loop. 
        /// </summary>
        /// <remarks>
        /// E.g. When the value here is TimeSpan.FromSeconds(1), that means any failures would keep 
        /// retrying to update the SQLITE database for 1500ms before finally achieving updating the 
        /// database (with a 1/2 second pause in the 11th iteration of the busy handler.)
        /// </remarks>
        /// <see href="https://sqlite.org/c3ref/busy_timeout.html"/>
        public TimeSpan BusyTimeout { get; set; }

        /// <summary>
        /// The factory checks DbType for the path default, but CreateSqliteConnection checks
        /// InMemory; the two factory methods keep them in step.
        /// </summary>
        public SQLiteDbType DbType { get; private set; }

        /// <summary>
        /// Indicates whether the database is in memory.
        /// </summary>
        public bool InMemory { get; private set; }

        /// <summary>
        /// Sets the OpenFlags used when opening the connection.
        /// </summary>
        public SQLiteOpenFlags OpenFlags { get; set; }

        /// <summary>
        /// By default the SQLite implementation stores DateTime in text format, so
        /// we override this and change to the ticks format, which lowers the need to 
        /// create custom type converters.
        /// </summary>
        public bool StoreDateTimeAsTicks { get; set; }

        public TaskCreationOptions TaskCreationOptions { get; set; }
        public TaskScheduler TaskScheduler { get; set; }
    }
}
