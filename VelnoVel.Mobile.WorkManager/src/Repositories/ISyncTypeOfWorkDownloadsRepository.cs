/*
 * Applies type of work downloads per user profile connection: it deletes one type of work by
 * server id or saves a downloaded list, each call returning a Notification.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface ISyncTypeOfWorkDownloadsRepository
    {
        Task<Notification> DeleteTypeOfWorkByServerIdAsync(int userProfileConnectionId, long serverTypeOfWorkId);
        Task<Notification> SaveDownloadedTypesOfWorkAsync(int userProfileConnectionId, List<LookupTypeOfWork> typesOfWork);
    }
}
