/*
 * A toast with a required message, an optional title and a duration that starts as Short; the
 * constructor validates the message with Check.ArgumentNotNullOrEmptyString.
 */
using VelnoVel.Core;

namespace VelnoVel.Mobile.Core.Notifications.Toasts
{
    /// <inheritdoc />
    public class ToastNotification : IToastNotification
    {
        public ToastNotification(string message)
        {
            Check.ArgumentNotNullOrEmptyString(message, nameof(message));

            Message = message;
            Duration = ToastDuration.Short;
        }

        /// <inheritdoc />
        public string Title { get; set; }

        /// <inheritdoc />
        public string Message { get; set; }

        /// <inheritdoc />
        public ToastDuration Duration { get; set; }
    }
}
