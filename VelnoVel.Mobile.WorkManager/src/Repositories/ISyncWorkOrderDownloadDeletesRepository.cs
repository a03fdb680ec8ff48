/*
 * Removes work orders deleted on the server, given their server ids and an operation context over
 * WorkManagerContext rather than a bare connection id.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface ISyncWorkOrderDownloadDeletesRepository
    {
        Task<Notification> RemoveServerDeletedWorkOrdersAsync(IOperationContext<WorkManagerContext> operation, IEnumerable<long> serverIds);
    }
}
