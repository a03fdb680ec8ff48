/*
 * A work order cache keyed by int, plus ResolveKey, which maps a work order id to that int key.
 */
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Cache
{
    public interface IWorkOrderCache : IKeyValueCache<int, WorkOrder>
    {
        int ResolveKey(int workOrderId);
    }
}
