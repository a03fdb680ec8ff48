/*
 * Applies root cause downloads per user profile connection: it deletes one root cause by server id
 * or saves a downloaded list, each call returning a Notification.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface ISyncRootCauseDownloadsRepository
    {
        Task<Notification> DeleteRootCauseByServerIdAsync(int userProfileConnectionId, long serverRootCauseId);

        Task<Notification> SaveDownloadedRootCausesAsync(int userProfileConnectionId, List<LookupRootCause> rootCause);
    }
}
