/*
 * Applies downloads of the work order statuses applicable to system options. It saves a downloaded
 * list or deletes one status by its server id, per user profile connection, and each call returns
 * a Notification.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface ISyncSystemOptionsApplicableWorkOrderStatusDownloadsRepository
    {

        Task<Notification> SaveDownloadedSystemOptionsApplicableWorkOrderStatusesAsync(int userProfileConnectionId, List<SystemOptionsApplicableWorkOrderStatus> downloadedSystemOptionsApplicableWorkOrderStatuses);

        Task<Notification> DeleteSystemOptionsApplicableWorkOrderStatusByServerIdAsync(int userProfileConnectionId, long systemOptionsApplicableWorkOrderStatusServerId);
    }
}
