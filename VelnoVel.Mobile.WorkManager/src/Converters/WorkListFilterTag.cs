/*
 * Filter choices for the work list; All is 0 and therefore the default.
 */
namespace VelnoVel.Mobile.WorkManager.Converters
{
    public enum WorkListFilterTag
    {
        All,
        NotStarted,
        Started,
        Completed
    }
}
