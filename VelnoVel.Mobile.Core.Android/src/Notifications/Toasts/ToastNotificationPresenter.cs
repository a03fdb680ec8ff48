/*
 * Shows a system toast through the application context, so no activity is needed; any duration
 * other than Short becomes Long, and the returned task is already complete.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Widget;

namespace VelnoVel.Mobile.Core.Notifications.Toasts
{
    public class ToastNotificationPresenter : IToastNotificationPresenter<ToastNotification>
    {
        public Task ShowAsync(ToastNotification toast)
        {
            var context = Application.Context;
            var duration = toast.Duration == ToastDuration.Short
                ? ToastLength.Short
                : ToastLength.Long;

            Toast.MakeText(context, toast.Message, duration).Show();

            return Task.FromResult((object)null);
        }
    }
}
