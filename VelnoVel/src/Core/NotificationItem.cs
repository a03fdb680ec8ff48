namespace VelnoVel.Core
{
    /// <summary>
    /// One message of a <see cref="Notification"/>. Without a severity the item is an error.
    /// </summary>
    public class NotificationItem
    {
        public NotificationItem(string message) : this(message, SeverityType.Error)
        {
        }

        public NotificationItem(string message, SeverityType severity)
        {
            Message = message;
            Severity = severity;
        }

        public string Message { get; set; }

        public SeverityType Severity { get; set; }

        /// <summary>
        /// The unformatted template the message was built from, and its ';'-separated arguments.
        /// </summary>
        public string MessageTemplate { get; set; }

        public string MessageTemplateKeys { get; set; }

        public override string ToString()
        {
            return Message;
        }
    }
}
