/*
 * Applies task downloads per user profile connection. It removes tasks by server id and saves
 * downloaded tasks, given a map from server task id to ServerTaskData.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface ISyncTaskDownloadsRepository
    {
        Task<Notification> RemoveServerDeletedTasksAsync(int userProfileConnectionId, IEnumerable<long> serverIds);

        Task<Notification> SaveDownloadedTasksAsync(int userProfileConnectionId, List<WorkTask> downloadedTasks, Dictionary<long, ServerTaskData> serverIdsByServerTaskId);
    }
}
