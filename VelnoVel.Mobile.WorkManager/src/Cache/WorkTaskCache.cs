/*
 * Per-work-order lists of work tasks, keyed by the work order id that ResolveKey passes through
 * unchanged, and capped at 20 entries by default.
 */
using System.Collections.Generic;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Cache
{
    public class WorkTaskCache : KeyValueCache<int, List<WorkTask>>, IWorkTasksCache
    {
        public WorkTaskCache(int cachingLimit = 20) : base(cachingLimit) { }

        public int ResolveKey(int workOrderId)
        {
            return workOrderId;
        }
    }
}
