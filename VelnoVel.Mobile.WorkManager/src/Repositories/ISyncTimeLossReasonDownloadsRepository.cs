/*
 * Applies time loss reason downloads per user profile connection: it deletes one reason by server
 * id or saves a downloaded list, each call returning a Notification.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface ISyncTimeLossReasonDownloadsRepository
    {
        Task<Notification> DeleteTimeLossReasonByServerIdAsync(int userProfileConnectionId, long serverTimeLossReasonId);
        Task<Notification> SaveDownloadedTimeLossReasonsAsync(int userProfileConnectionId, List<LookupTimeLossReason> timeLossReasons);

    }
}
