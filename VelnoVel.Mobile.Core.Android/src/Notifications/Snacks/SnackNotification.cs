/*
 * Holds the text, the optional command and the duration of one snack; the presenter stores the
 * shown Snackbar here so that Dismiss can close it.
 */
using Google.Android.Material.Snackbar;
using VelnoVel.Core;

namespace VelnoVel.Mobile.Core.Notifications.Snacks
{
	public class SnackNotification : ISnackNotification
	{
		public SnackNotification(string message)
		{
			Check.ArgumentNotNullOrEmptyString(message, nameof(message));

			Message = message;
			Duration = SnackDuration.Short;
		}
		public SnackNotification(string message, SnackCommand? command)
			: this(message)
		{
			Command = command;
		}

		public string Message { get; set; }

		public SnackCommand? Command { get; set; }

		public SnackDuration Duration { get; set; }

		/// <summary>
		/// Does nothing until the presenter has shown the snack and set Snackbar.
		/// </summary>
		public void Dismiss()
		{
			Snackbar?.Dismiss();
		}

		internal Snackbar? Snackbar { get; set; }
	}
}
