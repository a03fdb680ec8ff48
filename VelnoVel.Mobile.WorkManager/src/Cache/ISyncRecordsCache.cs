/*
 * A mutable list of sync records plus an asynchronous reload for one user profile connection id,
 * which takes a Notification to receive its outcomes.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Cache
{
    public interface ISyncRecordsCache
    {
        List<SyncRecord> Records { get; }

        Task ReloadAsync(int userProfileConnectionId, Notification results);
    }
}
