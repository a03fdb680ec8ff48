/*
 * Caches lists of work tasks under int keys; ResolveKey turns a work order id into such a key.
 */
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;

namespace VelnoVel.Mobile.WorkManager.Cache
{
    public interface IWorkTasksCache : IKeyValueCache<int, List<WorkTask>>
    {
        int ResolveKey(int workOrderId);
    }
}
