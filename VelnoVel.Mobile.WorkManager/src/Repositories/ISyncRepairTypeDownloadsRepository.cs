/*
 * Applies repair type downloads per user profile connection: it deletes one repair type by server
 * id or saves a downloaded list, each call returning a Notification.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface ISyncRepairTypeDownloadsRepository
    {
        Task<Notification> DeleteRepairTypeByServerIdAsync(int userProfileConnectionId, long serverRepairTypeId);

        Task<Notification> SaveDownloadedRepairTypesAsync(int userProfileConnectionId, List<LookupRepairType> repairType);
    }
}
