/*
 * Shows location capture progress as a snack with a dismiss button, and capture errors as logged
 * toasts. NullLocationPresenter keeps the error toasts but shows no progress snack.
 */
using System.Threading.Tasks;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Notifications;
using VelnoVel.Mobile.Core.Notifications.Snacks;
using VelnoVel.Mobile.Core.Notifications.Toasts;
using VelnoVel.Mobile.Core.Resources;

namespace VelnoVel.Mobile.WorkManager.Plugins
{
	public class LocationPresenter : ILocationPresenter
	{
		private INotificationService Notifications { get; }

		public LocationPresenter(INotificationService notifications)
		{
			Notifications = notifications;
		}

		public virtual async Task ShowLocationCaptureAsync()
		{
			var snackPresenter = Notifications.GetSnackPresenter();

			var command = new SnackCommand { ActionButtonText = CoreResources.ButtonDismiss };
			var snack = snackPresenter.CreateSnack(CoreResources.ProgressLocatingPosition, SnackDuration.Medium, command);

			// The command goes to CreateSnack before the snack exists, so its button action is
			// wired to that snack's Dismiss afterwards.
			command.ActionButton = snack.Dismiss;

			await snackPresenter.ShowAsync(snack);
		}

		public virtual async Task ShowLocationErrorAsync(string message)
		{
			// Logging comes first, so the failure is recorded even if showing the toast throws.
			Mxp.Logger.Error("Locating GPS coordinates failed: {0}", message);

			var notification = new ToastNotification(message) { Duration = ToastDuration.Medium };
			await Notifications.ShowToastAsync(notification);
		}
	}

	public class NullLocationPresenter : LocationPresenter
	{
		public NullLocationPresenter(INotificationService notifications)
			: base(notifications)
		{
		}

		public override Task ShowLocationCaptureAsync()
		{
			// Completes at once, so callers awaiting capture feedback go on without a snack.
			return Task.FromResult<object>(null);
		}
	}
}
