/*
 * Applies failure type downloads per user profile connection: it deletes one failure type by
 * server id or saves a downloaded list, each call returning a Notification.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface ISyncFailureTypeDownloadsRepository
    {
        Task<Notification> DeleteFailureTypeByServerIdAsync(int userProfileConnectionId, long serverFailureTypeId);

        Task<Notification> SaveDownloadedFailureTypesAsync(int userProfileConnectionId, List<LookupFailureType> failureTypes);
    }
}
