/*
 * Gives platform loggers a shared line formatter. FormatOutput appends an optional timestamp, an
 * optional upper-cased level in brackets and the logger name, then the message, filled with its
 * parameters when any are given. The caller owns the StringBuilder; nothing is cleared, so text
 * follows whatever it already holds.
 */
using System;
using System.Globalization;
using System.Text;
using VelnoVel.Core.Logging;

namespace VelnoVel.Mobile.Core.Logging
{
    /// <summary>
    /// Base of the platform loggers: keeps the tag and output options and formats a line as
    /// "[date time] [LEVEL] name: message", followed by the exception on the next line.
    /// </summary>
    public abstract class MxpLoggerBase : LoggerBase
    {
        private const string DefaultDateTimeFormat = "yyyy-MM-dd HH:mm:ss.fff";

        protected MxpLoggerBase(string tag, string name, LogLevel logLevel, bool showLevel, bool showDateTime, string dateTimeFormat)
            : base(logLevel)
        {
            Tag = tag;
            Name = name;
            ShowLevel = showLevel;
            ShowDateTime = showDateTime;
            DateTimeFormat = dateTimeFormat;
        }

        public string Tag { get; }

        public string Name { get; }

        public bool ShowLevel { get; }

        public bool ShowDateTime { get; }

        public string DateTimeFormat { get; }

        protected void FormatOutput(StringBuilder sb, LogLevel logLevel, string message, Exception exception, object[] formatParameters)
        {
            // A null or empty DateTimeFormat falls back to the default, and the invariant culture
            // keeps the stamp the same whatever the device locale.
            if (ShowDateTime)
                sb.Append(DateTime.Now.ToString(string.IsNullOrEmpty(DateTimeFormat) ? DefaultDateTimeFormat : DateTimeFormat, CultureInfo.InvariantCulture)).Append(' ');
            if (ShowLevel)
                sb.Append('[').Append(logLevel.ToString().ToUpperInvariant()).Append("] ");
            // With no name, the "name: " prefix is left out.
            if (!string.IsNullOrEmpty(Name))
                sb.Append(Name).Append(": ");

            var text = message;
            // Without parameters the message is used verbatim, so braces in it are not read as
            // placeholders.
            if (formatParameters != null && formatParameters.Length > 0)
            {
                try
                {
                    text = string.Format(CultureInfo.InvariantCulture, message, formatParameters);
                }
                catch (FormatException)
                {
                    // A message whose placeholders don't fit is still logged with the parameters
                    // appended, e.g. "Count {x}" with 5 gives "Count {x} 5".
                    text = message + " " + string.Join(", ", formatParameters);
                }
            }

            sb.Append(text);
            // The exception goes on its own line as its ToString text, which carries the type,
            // message and stack trace.
            if (exception != null)
                sb.AppendLine().Append(exception);
        }
    }
}
