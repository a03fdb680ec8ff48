/*
 * Applies failure downloads per user profile connection: it deletes one failure by its server id
 * or saves a list of downloaded failures, each call returning a Notification.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface ISyncFailureDownloadsRepository
    {
        Task<Notification> DeleteFailureByServerIdAsync(int userProfileConnectionId, long serverFailureId);
        Task<Notification> SaveDownloadedFailuresAsync(int userProfileConnectionId, List<LookupFailure> failures);
    }
}
