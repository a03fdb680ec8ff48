/*
 * Seven error group types numbered implicitly from General at 0 to WorkOrderDowntime at 6, so
 * inserting a member shifts every later numeric value.
 */
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public enum WorkOrderErrorGroupType
    {
        General,
        WorkOrder,
        Task,
        Spare,
        Labour,
        Document,
        WorkOrderDowntime
    }
}
