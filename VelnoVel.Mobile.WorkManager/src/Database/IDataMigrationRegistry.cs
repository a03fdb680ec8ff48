/*
 * Lists the indexed data migrators and exposes the id of the latest one.
 */
using System.Collections.Generic;

namespace VelnoVel.Mobile.WorkManager.Database
{
    public interface IDataMigrationRegistry
    {
        int LatestMigrationId { get; }

        IEnumerable<IIndexedDataMigrator> Migrations { get; }
    }
}
