/*
 * Declares how downloaded preconfigured work order reasons are saved and removed locally for one
 * user profile connection. Both members are async and return a Notification instead of taking one.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface ISyncWorkOrderPreconfiguredReasonDownloadsRepository
    {
        /// <summary>
        /// Deletes by a single long server id, while saving takes a whole list of records.
        /// </summary>
        Task<Notification> DeleteWorkOrderPreconfiguredReasonByServerIdAsync(int userProfileConnectionId, long workOrderPreconfiguredReasonServerId);

        Task<Notification> SaveDownloadedWorkOrderPreconfiguredReasonsAsync(int userProfileConnectionId, List<LookupWorkOrderPreconfiguredReason> records);
    }
}
