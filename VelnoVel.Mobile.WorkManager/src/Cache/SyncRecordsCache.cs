/*
 * Holds the sync records for a user profile connection. The list starts empty, and ReloadAsync
 * replaces it with the repository's fetch, handing the caller's Notification through.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;

namespace VelnoVel.Mobile.WorkManager.Cache
{
    public class SyncRecordsCache : ISyncRecordsCache
    {
        private readonly ISyncRecordRepository _syncRecordRepository;

        public List<SyncRecord> Records { get; private set; } = new List<SyncRecord>();

        public SyncRecordsCache(ISyncRecordRepository syncRecordRepository)
        {
            _syncRecordRepository = syncRecordRepository;
        }

        public async Task ReloadAsync(int userProfileConnectionId, Notification results)
        {
            // The old list is emptied in place before the fetched list replaces it, so anyone
            // still holding the old reference sees it empty.
            Records.Clear();
            Records = await _syncRecordRepository.FetchAllAsync(userProfileConnectionId, results);
        }
    }
}
