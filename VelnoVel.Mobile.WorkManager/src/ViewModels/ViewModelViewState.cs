/*
 * Three view states; Initialising is 0 and therefore the value of any unassigned field.
 */
namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public enum ViewModelViewState
    {
        Initialising,
        Hidden,
        Visible
    }
}
