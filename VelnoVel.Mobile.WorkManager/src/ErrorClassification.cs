/*
 * Enumerates four error categories; unassigned values number them 0 (General) through 3
 * (Settings).
 */
namespace VelnoVel.Mobile.WorkManager
{
    public enum ErrorClassification
    {
        General,

        Authentication,

        WorkOrder,

        Settings,
    }
}
