/*
 * Asynchronous command that returns, as a list, the work order change log entries selected by its
 * context.
 */
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    public interface IFetchOfflineChangesCommand
    {
        Task<List<WorkOrderChangeLogEntry>> ExecuteAsync(FetchOfflineChangesCommandContext context);
    }
}
