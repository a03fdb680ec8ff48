/*
 * Single callback for an alert dialog's OK button.
 */
using IAClick = Android.Content.IDialogInterfaceOnClickListener;

namespace VelnoVel.Mobile.Core.Notifications.Alerts
{
    public interface IAlertDialogListener
    {
		void OnOkClick();
    }
}
