/*
 * Tells help shown during general use apart from help shown on first use.
 */
namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public enum HelpPageMode
    {
        GeneralUse,
        FirstTimeUse
    }
}
