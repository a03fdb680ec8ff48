/*
 * Describes a native alert: a message, an optional title and a positive button label that defaults
 * to the localised OK text. The static factories choose the title from a severity, so Error,
 * Warning and Information each produce an alert titled with the matching resource string.
 */
using System;
using VelnoVel.Mobile.Core.Resources;
using VelnoVel.Mobile.Core.ViewModels;

namespace VelnoVel.Mobile.Core.Notifications.Alerts
{
    public class Alert : IAlert
    {
        public Alert(string message)
        {
            Message = message;
            PositiveButtonText = CoreResources.ButtonOk;
        }

        /// <summary>
        /// Chains to the single-argument constructor first so the OK label is set; Message is then
        /// assigned again with the same value.
        /// </summary>
        public Alert(string message, string title) : this(message)
        {
            Message = message;
            Title = title;
        }

        public string PositiveButtonText { get; set; }

        public string Title { get; set; }

        public string Message { get; set; }

        public static Alert WithSeverity(string message, AlertSeverity severity)
        {
            var alert = new Alert(message);
            switch (severity)
            {
                case AlertSeverity.Information:
                    alert.Title = CoreResources.AlertInformationTitle;
                    break;
                case AlertSeverity.Warning:
                    alert.Title = CoreResources.AlertWarningTitle;
                    break;
                case AlertSeverity.Error:
                    alert.Title = CoreResources.AlertErrorTitle;
                    break;
                // Any severity outside the three named cases, such as an integer cast to the enum,
                // throws instead of producing an untitled alert.
                default:
                    throw new ArgumentOutOfRangeException(nameof(severity));
            }
            return alert;
        }
        public static Alert Error(string message)
        {
            return WithSeverity(message, AlertSeverity.Error);
        }
        public static Alert Warning(string message)
        {
            return WithSeverity(message, AlertSeverity.Warning);
        }
        public static Alert Information(string message)
        {
            return WithSeverity(message, AlertSeverity.Information);
        }
    }
}
