/*
 * The same two members as WorkOrderDowntimeFilter, here for labour; All, with value 0, is the
 * default.
 */
namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public enum WorkTaskLabourFilter
    {
        All,
        Errors
    }
}
