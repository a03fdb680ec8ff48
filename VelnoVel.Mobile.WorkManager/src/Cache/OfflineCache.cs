/*
 * Bundles the work order, work task and spares caches into one object fixed at construction; each
 * is passed through Check.ArgumentNotNull before being stored.
 */
using VelnoVel.Core;

namespace VelnoVel.Mobile.WorkManager.Cache
{
    public class OfflineCache : IOfflineCache
    {
        public OfflineCache(IWorkOrderCache workOrders, IWorkTasksCache workTasks, ISparesCache spares)
        {
            Check.ArgumentNotNull(workOrders);
            Check.ArgumentNotNull(workTasks);
            Check.ArgumentNotNull(spares);

            WorkOrders = workOrders;
            WorkTasks = workTasks;
            Spares = spares;
        }

        public ISparesCache Spares { get; }

        public IWorkOrderCache WorkOrders { get; }

        public IWorkTasksCache WorkTasks { get; }
    }
}
