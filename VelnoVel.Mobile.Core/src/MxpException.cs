using System;
using System.Globalization;

namespace VelnoVel.Mobile.Core
{
	public class MxpException : Exception
	{
		public MxpException()
		{
		}

		public MxpException(string message) : base(message)
		{
		}

		public MxpException(string message, Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>
		/// The message is a format string filled with the arguments, using the invariant culture.
		/// </summary>
		public MxpException(string format, params object[] args) : base(string.Format(CultureInfo.InvariantCulture, format, args))
		{
		}
	}
}
