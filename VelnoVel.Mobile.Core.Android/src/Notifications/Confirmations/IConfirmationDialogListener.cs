/*
 * Confirmation dialog callbacks, one for each button: negative, neutral and positive.
 */
using IAClick = Android.Content.IDialogInterfaceOnClickListener;

namespace VelnoVel.Mobile.Core.Notifications.Confirmations
{
    public interface IConfirmationDialogListener
    {
        void OnNegativeButtonClick();

        void OnNeutralButtonClick();

        void OnPositiveButtonClick();
    }
}
