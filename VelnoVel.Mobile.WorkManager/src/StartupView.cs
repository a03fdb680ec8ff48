/*
 * The view to open at startup; None is 0 and therefore the default.
 */
namespace VelnoVel.Mobile.WorkManager
{
    public enum StartupView
    {
        None,
        UserProfile,
        UserProfileConnection,
        UserProfileLogin,
        WorkOrderCollection
    }
}
