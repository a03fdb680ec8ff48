// Stands in for Xam.Plugins.Messaging's interfaces, e-mail message and its builder.
using System.Collections.Generic;

namespace Plugin.Messaging
{
    public interface IMessaging
    {
        IEmailTask EmailMessenger { get; }

        IPhoneCallTask PhoneDialer { get; }
    }

    public interface IEmailTask
    {
        bool CanSendEmail { get; }

        void SendEmail(IEmailMessage email);

        void SendEmail(string to, string subject = null, string message = null);
    }

    public interface IPhoneCallTask
    {
        bool CanMakePhoneCall { get; }

        void MakePhoneCall(string number, string name = null);
    }

    public interface IEmailMessage
    {
        List<string> Recipients { get; }

        string Subject { get; }

        string Message { get; }

        List<EmailAttachment> Attachments { get; }
    }

    public class EmailAttachment
    {
        public EmailAttachment(string filePath, string contentType)
        {
            FilePath = filePath;
            ContentType = contentType;
        }

        public string FilePath { get; }

        public string ContentType { get; }
    }

    public class EmailMessageBuilder
    {
        private readonly EmailMessage _email = new EmailMessage();

        public EmailMessageBuilder To(string to)
        {
            if (!string.IsNullOrWhiteSpace(to))
            {
                _email.Recipients.Add(to);
            }

            return this;
        }

        public EmailMessageBuilder Subject(string subject)
        {
            _email.Subject = subject ?? string.Empty;
            return this;
        }

        public EmailMessageBuilder Body(string body)
        {
            _email.Message = body ?? string.Empty;
            return this;
        }

        public EmailMessageBuilder WithAttachment(string filePath, string contentType)
        {
            _email.Attachments.Add(new EmailAttachment(filePath, contentType));
            return this;
        }

        public IEmailMessage Build() => _email;

        private class EmailMessage : IEmailMessage
        {
            public List<string> Recipients { get; } = new List<string>();

            public string Subject { get; set; } = string.Empty;

            public string Message { get; set; } = string.Empty;

            public List<EmailAttachment> Attachments { get; } = new List<EmailAttachment>();
        }
    }
}
