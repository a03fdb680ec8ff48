/*
 * Applies spare downloads per user profile connection. It removes spares by server id and saves
 * downloaded spares, given a map from server spare id to ServerTaskDetailData.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface ISyncSpareDownloadsRepository
    {
        Task<Notification> RemoveServerDeletedSparesAsync(int userProfileConnectionId, IEnumerable<long> serverIds);

        Task<Notification> SaveDownloadedSparesAsync(int userProfileConnectionId, List<WorkTaskSpare> downloadedSpares, Dictionary<long, ServerTaskDetailData> serverIdsByServerSpareId);
    }
}
