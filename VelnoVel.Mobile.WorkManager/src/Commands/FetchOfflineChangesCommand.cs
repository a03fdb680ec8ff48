using System.Collections.Generic;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Core.Logging;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Sync;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Returns the locally stored, not yet synced change log entries for one work order.
    /// </summary>
    public class FetchOfflineChangesCommand : IFetchOfflineChangesCommand
    {
        private readonly IOfflineStore _offlineStore;
        private readonly ISyncMonitor _syncMonitor;

        public FetchOfflineChangesCommand(IOfflineStore offlineStore, ISyncMonitor syncMonitor)
        {
            _offlineStore = offlineStore;
            _syncMonitor = syncMonitor;
        }

        public async Task<List<WorkOrderChangeLogEntry>> ExecuteAsync(FetchOfflineChangesCommandContext context)
        {
            // The context must be non-null; its WorkOrderId selects whose changes are read.
            Check.ArgumentNotNull(context);

            return await FetchWorkOrderOfflineChanges(context.WorkOrderId);
        }

        private async Task<List<WorkOrderChangeLogEntry>> FetchWorkOrderOfflineChanges(int workOrderId)
        {
            // The timing scope is disposed after the return value is computed, so the measurement
            // covers the change log read.
            using (new Measure(message: "Fetching work order offline changes", logLevel: LogLevel.Info))
            {
                var result = new List<WorkOrderChangeLogEntry>();

                // While a sync is running the change log is not read, so callers get an empty list
                // rather than a partial or shifting set of entries.
                if (_syncMonitor.IsSyncing == false)
                    result = await _offlineStore.ChangeLog.FetchWorkOrderChangeLogAsync(workOrderId);

                return result;
            }
        }
    }
}
