/*
 * Two path kinds; Asset has value 0 and is therefore the default.
 */
namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public enum PathKind
    {
        Asset,
        Component
    }
}
