/*
 * Holds the ordered list of migrations, each paired with a numeric id, that DatabaseMigration
 * filters and runs in list order. The constructor fills the list once. The order of the Add calls
 * therefore decides both the run order and the id reported as latest.
 */
namespace VelnoVel.Mobile.WorkManager.Database
{
    using VelnoVel.Mobile.WorkManager.Database.Migrations;
    using System.Collections.Generic;
    using System.Linq;

    public class DataMigrationRegistry : IDataMigrationRegistry
    {
        private readonly List<IIndexedDataMigrator> _migrations = new List<IIndexedDataMigrator>();

        /// <summary>
        /// Each id matches its position, 1 through 17. A new migration must go at the end with the
        /// next id, because callers run, in this order, every entry whose id is above the stored
        /// one.
        /// </summary>
        public DataMigrationRegistry()
        {
            // Only append on if not released.
            _migrations.Add(new IndexedDataMigrator(new Migration1UpgradeToWorkOrderCreate(), 1));
            _migrations.Add(new IndexedDataMigrator(new Migration2UpgradeToFailureAnalysis(), 2));
            _migrations.Add(new IndexedDataMigrator(new Migration3UpgradeToWorkTaskSpares(), 3));
            _migrations.Add(new IndexedDataMigrator(new Migration4DocumentLaunchState(), 4));
            _migrations.Add(new IndexedDataMigrator(new Migration5UpgradeToWorkTaskSparesPhase2(), 5));
            _migrations.Add(new IndexedDataMigrator(new Migration6UpgradeToTypeOfWork(), 6));
            _migrations.Add(new IndexedDataMigrator(new Migration7UpgradeToWorkOrderSiteGpsLocation(), 7));
            _migrations.Add(new IndexedDataMigrator(new Migration8UpgradeToSortingAndGrouping(), 8));
            _migrations.Add(new IndexedDataMigrator(new Migration9(), 9));
            _migrations.Add(new IndexedDataMigrator(new Migration10SyncImprovements(), 10));
            _migrations.Add(new IndexedDataMigrator(new Migration11RemoveWorkOrdersThatIsNotMine(), 11));
            _migrations.Add(new IndexedDataMigrator(new Migration12UpgradeToConfiguration(), 12));
            _migrations.Add(new IndexedDataMigrator(new Migration13UpgradeToMandatoryDocuments(), 13));
            _migrations.Add(new IndexedDataMigrator(new Migration14UpgradeToWorkTask(), 14));
            _migrations.Add(new IndexedDataMigrator(new Migration15UpgradeToDowntimes(), 15));
            _migrations.Add(new IndexedDataMigrator(new Migration16UpgradeToEnhancedScanning(), 16));
            _migrations.Add(new IndexedDataMigrator(new Migration17UpgradeWorkOrderDocument(), 17));
        }

        /// <summary>
        /// Returns 0 when no migrations are registered, otherwise the id of the last entry, which
        /// is 17 here. That is only the highest id while entries stay in ascending order.
        /// </summary>
        public int LatestMigrationId
        {
            get
            {
                if (_migrations.Count == 0)
                {
                    return 0;
                }

                return _migrations[_migrations.Count - 1].MigrationId;
            }
        }

        public IEnumerable<IIndexedDataMigrator> Migrations
        {
            get
            {
                // ToList returns a new list, so callers can enumerate or alter the result without
                // touching the registry's own list.
                return _migrations.ToList();
            }
        }
    }
}
