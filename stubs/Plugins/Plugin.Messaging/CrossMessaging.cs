// Stands in for Xam.Plugins.Messaging's CrossMessaging: what the app sends or dials is written to Outbox.
using System.Collections.Generic;
using System.Linq;

namespace Plugin.Messaging
{
    public static class CrossMessaging
    {
        /// <summary>The device's messaging service; a host or test may put its own in.</summary>
        public static IMessaging Current { get; set; } = new MessagingImplementation();

        /// <summary>One entry per e-mail sent or call made, oldest first, for the host to print. Lock it to read while the app runs.</summary>
        public static List<string> Outbox { get; } = new List<string>();

        private static void Record(string line)
        {
            lock (Outbox)
            {
                Outbox.Add(line);
            }
        }

        private class MessagingImplementation : IMessaging, IEmailTask, IPhoneCallTask
        {
            public IEmailTask EmailMessenger => this;

            public IPhoneCallTask PhoneDialer => this;

            public bool CanSendEmail => true;

            public bool CanMakePhoneCall => true;

            public void SendEmail(IEmailMessage email)
            {
                var attachments = email.Attachments.Select(a => a.FilePath + " (" + a.ContentType + ")");
                Record("E-mail to: " + string.Join(", ", email.Recipients) + "; subject: " + email.Subject + "; body: " + email.Message
                    + "; attachments: " + string.Join(", ", attachments));
            }

            public void SendEmail(string to, string subject = null, string message = null)
            {
                var email = new EmailMessageBuilder().To(to).Subject(subject).Body(message).Build();
                SendEmail(email);
            }

            public void MakePhoneCall(string number, string name = null)
            {
                Record("Call: " + number + (string.IsNullOrEmpty(name) ? string.Empty : " (" + name + ")"));
            }
        }
    }
}
