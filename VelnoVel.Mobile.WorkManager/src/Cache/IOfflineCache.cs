/*
 * Groups the spares, work order and work task caches behind one access point.
 */
namespace VelnoVel.Mobile.WorkManager.Cache
{
    public interface IOfflineCache
    {
        ISparesCache Spares { get; }
        IWorkOrderCache WorkOrders { get; }
        IWorkTasksCache WorkTasks { get; }
    }
}
