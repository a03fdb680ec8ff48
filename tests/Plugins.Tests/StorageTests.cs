/*
 * Tests the SQLite storage plugin against real database files in a temporary folder created for
 * each test instance. The constructor builds one factory and opens a store on app.db in that
 * folder. Tests open connections through the store, or directly through the factory, and Dispose
 * releases the store before deleting the folder. They cover foreign key enforcement, table
 * rebuilds by the migration helpers, recovery after a failed open or a failed restore, and a
 * shared in-memory database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using FendezoXam.Sqlite.Extensions;
using SQLite;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.Plugins.Storage;
using Xunit;

namespace Plugins.Tests
{
    /// <summary>
    /// One class, so that no two factories (each re-initialises the SQLite engine) run at once.
    /// </summary>
    public class StorageTests : IDisposable
    {
        /// <summary>
        /// CreateTempSubdirectory makes a fresh, uniquely named folder, so no test sees another
        /// test's database file.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory("plugins-storage").FullName;
        private readonly SQLiteDbFactory _factory = new SQLiteDbFactory(new UnusedFileSystem());
        private readonly DbStore _store;

        public StorageTests()
        {
            _store = new DbStore(_factory);
            _store.Open(SQLiteDbSettings.FileStore("app.db", _folder));
        }

        public void Dispose()
        {
            // The store is released first, so its database file is no longer held when the folder
            // and everything in it are deleted.
            _store.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void StoreOpensTheDatabaseFileWithForeignKeysOn()
        {
            using (var cnn = _store.CreateConnection())
            {
                Assert.Equal(1, cnn.ExecuteScalar<int>("PRAGMA foreign_keys"));
                cnn.Execute("CREATE TABLE Parents (Id INTEGER PRIMARY KEY)");
                cnn.Execute("CREATE TABLE Children (Id INTEGER PRIMARY KEY, ParentId INTEGER REFERENCES Parents (Id))");
                Assert.Throws<SQLiteException>(() => cnn.Execute("INSERT INTO Children (ParentId) VALUES (?)", 42));
            }
            Assert.True(File.Exists(Path.Combine(_folder, "app.db")));
        }

        [Fact]
        public void RebuildsKeepRowsAndTheReferencesOfOtherTables()
        {
            using (var cnn = _store.CreateConnection())
            {
                cnn.Execute("CREATE TABLE Orders (Id INTEGER PRIMARY KEY, Code TEXT, StatusId INTEGER, Staff TEXT)");
                cnn.Execute("CREATE TABLE Tasks (Id INTEGER PRIMARY KEY, OrderId INTEGER NOT NULL REFERENCES Orders (Id) ON DELETE CASCADE)");
                cnn.Execute("INSERT INTO Orders VALUES (1, 'WO1', 7, 'JS')");
                cnn.Execute("INSERT INTO Tasks VALUES (10, 1)");

                // Each helper rebuilds Orders from the given CREATE statement and copies the rows
                // across; here the values of StatusId move to ServerStatusId.
                MigrationUtils.RenameColumnsInTable(cnn, "CREATE TABLE Orders (Id INTEGER PRIMARY KEY, Code TEXT, ServerStatusId INTEGER, Staff TEXT)",
                    "Orders", new Dictionary<string, string> { { "StatusId", "ServerStatusId" } });
                // Passing false here leaves the previous copy as Orders_old, which the next
                // assertion checks; the true passed to the removal below drops it again.
                MigrationUtils.AddColumnsInTable(cnn, "CREATE TABLE Orders (Id INTEGER PRIMARY KEY, Code TEXT, ServerStatusId INTEGER, Staff TEXT, Notes TEXT)",
                    "Orders", new List<string> { "Notes" }, null, false);
                Assert.True(cnn.TableExists("Orders_old"));
                MigrationUtils.RemoveColumnsInTable(cnn, "CREATE TABLE Orders (Id INTEGER PRIMARY KEY, Code TEXT, ServerStatusId INTEGER, Notes TEXT)",
                    "Orders", new List<string> { "Staff" }, true);

                Assert.False(cnn.TableExists("Orders_old"));
                // The columns follow the last CREATE statement: Staff is gone, Notes is added, and
                // the renamed column still holds 7 for WO1.
                Assert.Equal(new[] { "Id", "Code", "ServerStatusId", "Notes" }, cnn.GetColumnNames("Orders"));
                Assert.Equal(7, cnn.ExecuteScalar<int>("SELECT ServerStatusId FROM Orders WHERE Code = ?", "WO1"));
                // Tasks keeps its row, so the rebuilds did not fire the cascade, and enforcement
                // is back on afterwards.
                Assert.Equal(1, cnn.ExecuteScalar<int>("SELECT COUNT(*) FROM Tasks"));
                Assert.Equal(1, cnn.ExecuteScalar<int>("PRAGMA foreign_keys"));

                // The task still belongs to the rebuilt table.
                cnn.Execute("DELETE FROM Orders WHERE Id = 1");
                // Deleting order 1 empties Tasks only if the cascade now resolves to the rebuilt
                // Orders, not to a renamed or dropped copy.
                Assert.Equal(0, cnn.ExecuteScalar<int>("SELECT COUNT(*) FROM Tasks"));
            }
        }

        [Fact]
        public void ConnectionsStillOpenAfterADatabaseInAMissingFolderFailedToOpen()
        {
            // Opening a file in a folder that does not exist fails, and the store must still hand
            // out connections afterwards.
            Assert.Throws<SQLiteException>(() => _factory.CreateConnection(SQLiteDbSettings.FileStore("app.db", Path.Combine(_folder, "missing")), null));
            // Running the open on another thread with a five second bound turns a hang into a
            // failed assertion instead of a stuck test run.
            Assert.True(Task.Run(() => _store.CreateConnection().Dispose()).Wait(5000));
        }

        [Fact]
        public async Task RestoreFromAMissingBackupKeepsTheDatabaseAndTheStoreOpen()
        {
            // Platform services and a file system rooted at the test folder are registered in the
            // container for the restore; no other test registers them.
            TestPlatform.Start();
            Mxp.IoC.RegisterSingletonInstance<IPlatformServices>(new PlatformServices());
            Mxp.IoC.RegisterSingletonInstance<IFileSystem>(new FolderFileSystem(_folder));
            // A connection is opened and closed first, so the database file exists before the
            // restore is attempted.
            _store.CreateConnection().Dispose();

            // Restoring from a backup file that does not exist throws, yet afterwards the original
            // file remains and new connections still open.
            await Assert.ThrowsAsync<FileNotFoundException>(() => _store.RestoreAsync("missing.db"));

            Assert.True(File.Exists(Path.Combine(_folder, "app.db")));
            Assert.True(Task.Run(() => _store.CreateConnection().Dispose()).Wait(5000));
        }

        [Fact]
        public void InMemoryDataStaysInMemoryAndOutlivesTheConnectionThatWroteIt()
        {
            var settings = SQLiteDbSettings.InMemoryStore();
            // The factory is called directly with in-memory settings, and both connections use the
            // same settings object.
            using (var cnn = _factory.CreateConnection(settings, null))
            {
                cnn.Execute("CREATE TABLE Notes (Id INTEGER PRIMARY KEY)");
                cnn.Execute("INSERT INTO Notes VALUES (1)");
            }
            // The first connection is already disposed, yet the table and its row remain, so the
            // data outlives the connection that wrote it.
            using (var cnn = _factory.CreateConnection(settings, null))
            {
                Assert.Equal(1, cnn.ExecuteScalar<int>("SELECT COUNT(*) FROM Notes"));
            }
            // No file named after the shared-cache URI appears in the working directory, so the
            // name was not taken as a file path.
            Assert.False(File.Exists("file::memory:?cache=shared"));
        }

        /// <summary>
        /// Local storage is the test's folder, where the store's database lives.
        /// </summary>
        private class FolderFileSystem : IFileSystem
        {
            private readonly string _path;
            public FolderFileSystem(string path) => _path = path;
            /// <summary>
            /// Only local storage is backed; every other member throws, so an unexpected use shows
            /// up as a test failure.
            /// </summary>
            public IExternalStorage ExternalStorage => throw new NotSupportedException();
            public IFolder LocalStorage => new FileSystemFolder(_path);
            public IFolder RoamingStorage => throw new NotSupportedException();
            public Task<IFile> GetFileFromPathAsync(string path, CancellationToken cancellationToken = default) => throw new NotSupportedException();
            public Task<IFolder> GetFolderFromPathAsync(string path, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        }

        /// <summary>
        /// The databases here name their folder, so the factory never asks the file system.
        /// </summary>
        private class UnusedFileSystem : IFileSystem
        {
            /// <summary>
            /// Every member throws NotSupportedException, so any call from the factory would fail
            /// the test at once.
            /// </summary>
            public IExternalStorage ExternalStorage => throw new NotSupportedException();
            public IFolder LocalStorage => throw new NotSupportedException();
            public IFolder RoamingStorage => throw new NotSupportedException();
            public Task<IFile> GetFileFromPathAsync(string path, CancellationToken cancellationToken = default) => throw new NotSupportedException();
            public Task<IFolder> GetFolderFromPathAsync(string path, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        }
    }
}
