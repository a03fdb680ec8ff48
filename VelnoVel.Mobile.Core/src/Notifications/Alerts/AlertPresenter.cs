/*
 * Shows an Alert by passing its message, title and button label to the platform user-interaction
 * service, and completes when that call completes.
 */
using System.Threading.Tasks;
using VelnoVel.Mobile.Core.Platform;

namespace VelnoVel.Mobile.Core.Notifications.Alerts
{
    /// <summary>
    /// Asynchronously shows a native alert to the user.
    /// </summary>
    public class AlertPresenter : INotificationPresenter<Alert>
    {
        public AlertPresenter(IUserInteraction userInteraction)
        {
            UserInteraction = userInteraction;
        }

        public async Task ShowAsync(Alert notification)
        {
            // A null title is replaced by an empty string before the platform call; an already
            // empty title takes the same branch.
            if (string.IsNullOrEmpty(notification.Title))
            {
                await UserInteraction.AlertAsync(notification.Message, string.Empty, notification.PositiveButtonText);
            }
            else
            {
                await UserInteraction.AlertAsync(notification.Message, notification.Title, notification.PositiveButtonText);
            }
        }

        private IUserInteraction UserInteraction { get; set; }
    }
}
