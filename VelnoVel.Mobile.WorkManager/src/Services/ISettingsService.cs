/*
 * Declares one call that fetches file store settings, writing any problems into the given
 * Notification.
 */
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Services
{
    public interface ISettingsService
    {
        Task<FileStoreSettings> FetchFileStoreSettingsAsync(Notification results, IOperationContext<WorkManagerContext> context);
    }
}
