/*
 * Holds the work order id used as input when fetching offline changes; the constructor passes it
 * through Check.ArgumentNotNull first.
 */
using VelnoVel.Core;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    public class FetchOfflineChangesCommandContext
    {
        public FetchOfflineChangesCommandContext(int workOrderId)
        {
            Check.ArgumentNotNull(workOrderId);
            WorkOrderId = workOrderId;
        }

        public int WorkOrderId { get; }
    }
}
