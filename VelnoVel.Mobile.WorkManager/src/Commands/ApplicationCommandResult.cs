/*
 * Wraps a Notification as a command result. The parameterless constructor starts from
 * Notification.Success(), and IsValid simply asks whichever Notification the settable property
 * holds at call time.
 */
using VelnoVel.Core;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    public class ApplicationCommandResult : IApplicationCommandResult
    {
        public ApplicationCommandResult()
        {
            Notification = Notification.Success();
        }

        public ApplicationCommandResult(Notification notification)
        {
            Notification = notification;
        }

        #region IApplicationCommandResult Implementation

        public Notification Notification { get; set; }

        public bool IsValid()
        {
            return Notification.IsValid();
        }

        #endregion
    }
}
