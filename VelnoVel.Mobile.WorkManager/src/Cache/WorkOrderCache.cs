/*
 * Work orders keyed by int, capped at 20 by default; ResolveKey returns the work order id
 * unchanged to use as the key.
 */
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Cache
{
    public class WorkOrderCache : KeyValueCache<int, WorkOrder>, IWorkOrderCache
    {
        public WorkOrderCache(int cachingLimit = 20) : base(cachingLimit) { }

        public int ResolveKey(int workOrderId)
        {
            return workOrderId;
        }
    }
}
