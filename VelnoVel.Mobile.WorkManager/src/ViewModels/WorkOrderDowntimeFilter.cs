/*
 * Two downtime filter values; All, with value 0, is the default.
 */
namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public enum WorkOrderDowntimeFilter
    {
        All,
        Errors
    }
}
