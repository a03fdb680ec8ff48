/*
 * Declares storage of SyncRecord rows. Saving, deleting by id and fetching per work order run on a
 * caller's IDbConnection. An async fetch returns all records for one user profile connection.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface ISyncRecordRepository
    {
        Notification Save(IDbConnection connection, SyncRecord syncRecord);

        Notification Delete(IDbConnection connection, int syncRecordId);

        List<SyncRecord> Fetch(IDbConnection connection, int workOrderId, Notification results);

        Task<List<SyncRecord>> FetchAllAsync(int userProfileConnectionId, Notification results);
    }
}
