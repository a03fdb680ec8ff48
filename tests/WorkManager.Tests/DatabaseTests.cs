/*
 * Checks that DatabaseSetup creates the latest schema on first start and leaves it, rows included,
 * on later starts. Also checks that DatabaseMigration carries a first-release database and its
 * data to the same schema that creation builds. Both tests work through one DbStore, whose factory
 * reuses the running SQLite engine, and one DatabaseMigrationRepository that reads and writes the
 * last migration id. The first-release shape is made by creating the latest schema and
 * snapshotting it. The tables and columns named in the two arrays are then dropped and re-added,
 * old-shape rows are seeded, and every migration runs from id 0.
 */
using System.Collections.Generic;
using System.Linq;
using FendezoXam.Sqlite.Extensions;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Database;
using Xunit;

namespace WorkManagerTests
{
    /// <summary>
    /// The app's database classes over the storage plugin and SQLite, on files of their own beside the app's database.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class DatabaseTests
    {
        /// <summary>
        /// Tables that migrations 2 to 15 create, and columns that migrations 2, 3 and 8 convert and then drop: without
        /// the first and with the second, a created database is as the first release left it.
        /// </summary>
        private static readonly string[] TablesAddedByMigrations =
        {
            "Components", "FailureTypes", "Failures", "RootCauses", "RepairTypes", "LookupFailureTypes", "LookupFailures",
            "LookupRootCauses", "LookupRepairTypes", "LookupStaffMembers", "Warehouses", "Suppliers", "Units",
            "WorkTaskSparesOfflineState", "WorkOrderDocumentLaunchState", "LookupWorkOrderPreconfiguredReasons", "LookupTypesOfWork",
            "TypesOfWork", "SystemOptionsApplicableWorkOrderStatuses", "ListGroupingColumns", "ListSortingColumns", "SyncRecords",
            "SyncRecordContent", "WorkOrderDowntimes", "WorkOrderDowntimesOfflineState", "LookupTimeLossReasons", "TimeLossReasons"
        };

        /// <summary>
        /// Each entry completes the ALTER TABLE statement built in the migration test, so it holds
        /// a table name and the ADD clause of a first-release column.
        /// </summary>
        private static readonly string[] ColumnsConvertedByMigrations =
        {
            "StaffMembers ADD MyTeam BOOLEAN", "StaffMembers ADD SectionId BIGINT", "WorkOrders ADD ServerStaffId BIGINT",
            "WorkOrders ADD StaffCode TEXT", "WorkOrders ADD StaffDescription TEXT", "WorkTaskLabour ADD ServerStaffMemberId BIGINT",
            "WorkTaskLabour ADD StaffMemberFirstName TEXT", "WorkTaskLabour ADD StaffMemberLastName TEXT", "WorkTaskSpares ADD WarehouseCode TEXT",
            "WorkTaskSpares ADD WarehouseDescription TEXT", "WorkTaskSpares ADD SupplierCode TEXT", "WorkTaskSpares ADD SupplierDescription TEXT",
            "WorkTaskSpares ADD UnitCode TEXT", "WorkTaskSpares ADD UnitDescription TEXT", "WorkOrdersListSettings ADD SortByCompleteBy BOOLEAN",
            "WorkOrdersListSettings ADD SortDirectionAscending BOOLEAN"
        };

        private readonly DatabaseMigrationRepository _migrationIds = new DatabaseMigrationRepository();
        private readonly DbStore _store = new DbStore(new SharedEngineFactory());

        /// <summary>
        /// Taking the collection's WorkManagerHost makes xUnit build that fixture before this class
        /// and its field initialisers, one of which resolves from Mxp.IoC.
        /// </summary>
        public DatabaseTests(WorkManagerHost host)
        {
        }

        /// <summary>
        /// A property, not a field: each use builds a new DatabaseMigration over the same
        /// repository and store, so it works on whatever file the store has open at that moment.
        /// </summary>
        private DatabaseMigration Migration => new DatabaseMigration(new DataMigrationRegistry(), _migrationIds, _store);

        [Fact]
        public void FirstStartCreatesTheLatestSchemaAndLaterStartsLeaveIt()
        {
            var setup = new DatabaseSetup(_store, _migrationIds, Migration);
            setup.SetupDatabase("Fresh.db");
            using (var cnn = _store.CreateConnection())
            {
                // A created database is recorded at the registry's latest migration id, so a later
                // setup has nothing left to migrate.
                Assert.Equal(new DataMigrationRegistry().LatestMigrationId, _migrationIds.FetchLastMigrationId(cnn));
                cnn.Execute("INSERT INTO UserProfiles (Id, Name) VALUES (?, ?)", 1, "Tech");
                cnn.Execute("INSERT INTO UserProfileConnections (Id, UserProfileId, SyncProfileUrl) VALUES (?, ?, ?)", 1, 1, "sync/7");
            }

            // Same file again: this call must neither recreate the tables nor lose their rows, as
            // the read-back below shows.
            setup.SetupDatabase("Fresh.db");

            using (var cnn = _store.CreateConnection())
            {
                Assert.Equal("sync/7", cnn.ExecuteScalar<string>("SELECT SyncProfileUrl FROM UserProfileConnections"));
                // Deleting the profile takes its connection with it.
                cnn.Execute("DELETE FROM UserProfiles");
                Assert.Equal(0, cnn.ExecuteScalar<int>("SELECT COUNT(*) FROM UserProfileConnections"));
            }
        }

        [Fact]
        public void EveryMigrationTakesAFirstReleaseDatabaseToTheCreatedSchemaWithItsData()
        {
            // Opened straight on the store rather than through DatabaseSetup, so nothing is
            // created or migrated until the test asks.
            _store.Open(SQLiteDbSettings.FileStore("Old.db"));
            Dictionary<string, string> created;
            using (var cnn = _store.CreateConnection())
            {
                new DatabaseCreation().CreateDatabase(cnn);
                // This snapshot, taken before the old shape is made, is the target that the
                // migrations must reach.
                created = Schema(cnn);
                // With foreign keys on, dropping a table that others refer to can fail or cascade,
                // so they stay off while the old shape is built.
                cnn.Execute("PRAGMA foreign_keys = OFF");
                foreach (var table in TablesAddedByMigrations)
                    cnn.Execute("DROP TABLE " + table);
                foreach (var column in ColumnsConvertedByMigrations)
                    cnn.Execute("ALTER TABLE " + column);
                // Id 0 marks the database as never migrated, matching the start passed to
                // RunMigrations below.
                _migrationIds.PersistLastMigrationId(cnn, 0);
                cnn.Execute("INSERT INTO UserProfiles (Id, Name) VALUES (1, 'Tech')");
                cnn.Execute("INSERT INTO UserProfileConnections (Id, UserProfileId, SyncProfileUrl) VALUES (1, 1, 'sync/7')");
                // Staff member with local Id 3 and server Id 501, the value that the work order's
                // ServerStaffId carries, so the migration can link the two.
                cnn.Execute("INSERT INTO StaffMembers (Id, UserProfileConnectionId, ServerId, Code, MyTeam) VALUES (3, 1, 501, 'JS', 1)");
                cnn.Execute("INSERT INTO WorkOrders (Id, UserProfileConnectionId, ServerId, Version, Code, MobileStatus, ServerStaffId) VALUES (1, 1, 1001, 1, 'WO1001', 20, 501)");
                cnn.Execute("INSERT INTO WorkTasks (Id, UserProfileConnectionId, ServerId, Version, ParentId) VALUES (1, 1, 2001, 1, 1)");
                // The spare names server warehouse 9 only by id and code WH9; the migration must
                // turn that into a Warehouses row.
                cnn.Execute("INSERT INTO WorkTaskSpares (Id, UserProfileConnectionId, ServerId, Version, ParentId, ItemType, WarehouseId, WarehouseCode, QuantityRequired) VALUES (1, 1, 3001, 1, 1, 0, 9, 'WH9', 2)");
                // A second connection whose spare names the same server warehouse.
                cnn.Execute("INSERT INTO UserProfileConnections (Id, UserProfileId) VALUES (?, ?)", 2, 1);
                cnn.Execute("INSERT INTO WorkOrders (Id, UserProfileConnectionId, ServerId, Version, Code, MobileStatus) VALUES (?, ?, ?, ?, ?, ?)", 2, 2, 1002, 1, "WO1002", 20);
                cnn.Execute("INSERT INTO WorkTasks (Id, UserProfileConnectionId, ServerId, Version, ParentId) VALUES (?, ?, ?, ?, ?)", 2, 2, 2002, 1, 2);
                cnn.Execute("INSERT INTO WorkTaskSpares (Id, UserProfileConnectionId, ServerId, Version, ParentId, ItemType, WarehouseId, WarehouseCode, QuantityRequired) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?)", 2, 2, 3002, 1, 2, 0, 9, "WH9", 3);
                cnn.Execute("PRAGMA foreign_keys = ON");
            }

            Migration.RunMigrations(0);

            using (var cnn = _store.CreateConnection())
            {
                Assert.Equal(17, _migrationIds.FetchLastMigrationId(cnn));
                var migrated = Schema(cnn);
                // Every created table's sorted column list must match. A table missing after
                // migration yields null from GetValueOrDefault and fails. Tables found only in the
                // migrated schema are not checked.
                Assert.All(created, table => Assert.Equal(table.Value, migrated.GetValueOrDefault(table.Key)));
                Assert.Equal(20, cnn.ExecuteScalar<int>("SELECT MobileStatus FROM WorkOrders WHERE Code = 'WO1001'"));
                // ServerStaffId 501 became local staff Id 3, the StaffMembers row whose ServerId
                // is 501.
                Assert.Equal(3, cnn.ExecuteScalar<int>("SELECT StaffId FROM WorkOrders"));
                Assert.True(cnn.ExecuteScalar<bool>("SELECT MyTeam FROM LookupStaffMembers WHERE ServerId = 501"));
                // Work order 1's spare now points at the local Warehouses row made from server id
                // 9 and code WH9, not at 9 itself.
                Assert.Equal(cnn.ExecuteScalar<int>("SELECT Id FROM Warehouses WHERE ServerId = 9 AND Code = 'WH9'"),
                    cnn.ExecuteScalar<int>("SELECT WarehouseId FROM WorkTaskSpares WHERE WorkOrderId = 1 AND QuantityRequired = 2"));
                // Connection 2's spare names the same server warehouse but gets that connection's
                // own row, so warehouses are kept per connection.
                Assert.Equal(cnn.ExecuteScalar<int>("SELECT Id FROM Warehouses WHERE ServerId = ? AND UserProfileConnectionId = ?", 9, 2),
                    cnn.ExecuteScalar<int>("SELECT WarehouseId FROM WorkTaskSpares WHERE WorkOrderId = ?", 2));
                // The scalar reads the first connection row, whose 'sync/7' written before
                // migrating now comes back null.
                Assert.Null(cnn.ExecuteScalar<string>("SELECT SyncProfileUrl FROM UserProfileConnections"));
            }
        }

        /// <summary>
        /// Maps each table name to its column names, sorted and joined by commas. Sorting matters
        /// because ALTER TABLE ADD appends columns, so a migrated table can hold the same columns
        /// in another order.
        /// </summary>
        private static Dictionary<string, string> Schema(IDbConnection cnn) =>
            cnn.Query<TableRow>("SELECT name AS Name FROM sqlite_master WHERE type = 'table'")
                .ToDictionary(x => x.Name, x => string.Join(",", cnn.GetColumnNames(x.Name).OrderBy(c => c)));

        private class TableRow
        {
            public string Name { get; set; }
        }

        /// <summary>
        /// The plugin's factory over the engine the app's storage plugin started: no shutdown and restart of SQLite under
        /// the app's own database.
        /// </summary>
        private class SharedEngineFactory : SQLiteDbFactoryBase
        {
            public SharedEngineFactory() : base(Mxp.IoC.Resolve<IFileSystem>())
            {
            }

            protected override void Shutdown()
            {
            }

            protected override void Initialize()
            {
            }
        }
    }
}
