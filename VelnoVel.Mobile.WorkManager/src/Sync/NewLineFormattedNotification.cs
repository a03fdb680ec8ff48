/*
 * Acts as its own format provider. GetFormat hands itself out for ICustomFormatter, so each
 * argument of a composite format passes through Format.
 */
using System;
using System.Linq;
using VelnoVel.Core;

namespace VelnoVel.Mobile.WorkManager.Sync
{
	/// <summary>
	/// Formats a notification one message a line; format "E" keeps only the errors.
	/// </summary>
	public class NewLineFormattedNotification : IFormatProvider, ICustomFormatter
	{
		public object GetFormat(Type formatType)
		{
			return formatType == typeof(ICustomFormatter) ? this : null;
		}

		public string Format(string format, object arg, IFormatProvider formatProvider)
		{
			// Other arguments format as usual, and null becomes an empty string.
			if (arg is not Notification notification)
				return arg is IFormattable formattable ? formattable.ToString(format, null) : arg?.ToString() ?? string.Empty;

			// Given a warning and an error, "E" yields only the error's message.
			var items = format == "E" ? notification.Where(item => item.Severity == SeverityType.Error) : notification;
			return string.Join(Environment.NewLine, items.Select(item => item.Message));
		}
	}
}
