/*
 * Declares two identity calls: one asks for an auto-login token to be generated and reports only a
 * Notification, the other fetches token output while writing results into a Notification.
 */
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Services
{
    public interface IIdentityService
    {
        Task<IdentityAutoLoginTokenGetOutput> FetchAutoLoginTokenAsync(IOperationContext<WorkManagerContext> context, Notification results);
        Task<Notification> GenerateAutoLoginTokenAsync(IOperationContext<WorkManagerContext> context);
    }
}
