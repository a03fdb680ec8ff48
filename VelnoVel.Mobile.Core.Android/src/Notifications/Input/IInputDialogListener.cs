/*
 * Input dialog callbacks: cancel, or OK with the entered text.
 */
namespace VelnoVel.Mobile.Core.Notifications.Input
{
    public interface IInputDialogListener
    {
        void OnCancelClick();

        void OnOkClick(string input);
    }
}
