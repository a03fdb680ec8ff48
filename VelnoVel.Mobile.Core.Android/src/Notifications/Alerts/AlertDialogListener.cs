/*
 * Listeners for the alert's OK action: the base does nothing, and the async variant completes a
 * task on OnOkClick so a caller can await the dialog closing.
 */
using System.Threading.Tasks;

namespace VelnoVel.Mobile.Core.Notifications.Alerts
{
    public class AlertDialogListener : IAlertDialogListener
    {
        public virtual void OnOkClick()
        {
        }
    }

    public class AlertDialogAsyncListener : AlertDialogListener
    {
        private readonly TaskCompletionSource<object> _tcs = new TaskCompletionSource<object>();

        public Task Task => _tcs.Task;

        public override void OnOkClick()
        {
            base.OnOkClick();
            _tcs.SetResult(null);
        }
    }
}
