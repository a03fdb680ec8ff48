/*
 * Builds Material snackbars from SnackNotification objects and shows them on the top activity's
 * content view. The public ShowAsync finds the parent view and hands off to the private overload.
 * That overload maps the duration, wires an optional action, colors the bar and stores it on the
 * snack for later dismissal.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using MvvmCross.Platforms.Android;
using Google.Android.Material.Snackbar;
using VelnoVel.Mobile.Core.Theme;

namespace VelnoVel.Mobile.Core.Notifications.Snacks
{
	public class SnackNotificationPresenter : ISnackNotificationPresenter
	{
		public Task ShowAsync(ISnackNotification snack)
		{
			// Uses the first child of the activity's content frame, which is the root of the
			// activity's own layout; a snack of any type other than SnackNotification throws at
			// the cast.
			var parentView = ((Android.Views.ViewGroup)CurrentActivity.FindViewById(Android.Resource.Id.Content)).GetChildAt(0);

			return ShowAsync(parentView, (SnackNotification)snack);
		}

		public ISnackNotification CreateSnack(string message, SnackDuration duration, SnackCommand? command = null)
		{
			return new SnackNotification(message, command)
			{
				Duration = duration
			};
		}

		protected Activity CurrentActivity
			=> ((IMvxAndroidCurrentTopActivity)Mxp.IoC.Resolve<IMxpActivityMonitor>()).Activity;

		private Task ShowAsync(Android.Views.View parentView, SnackNotification snack)
		{
			int duration = snack.Duration switch
			{
				SnackDuration.Long => BaseTransientBottomBar.LengthIndefinite,
				SnackDuration.Short => BaseTransientBottomBar.LengthShort,
				SnackDuration.Medium => BaseTransientBottomBar.LengthLong,
				_ => throw new ArgumentOutOfRangeException(),
			};
			var snackbar = Snackbar.Make(parentView, snack.Message, duration);

			// The action button is added only when a callback is set, and its text color only when
			// one is given.
			if (snack.Command?.ActionButton != null)
			{
				snackbar.SetAction(snack.Command.ActionButtonText, _ => snack.Command.ActionButton());

				if (snack.Command.ActionButtonTextColor.HasValue)
				{
					snackbar.SetActionTextColor(snack.Command.ActionButtonTextColor.Value);
				}
			}

			snackbar.View.SetBackgroundColor(Colors.CovertBlue400);

			// Storing the bar before Show lets Dismiss on the snack reach it.
			snack.Snackbar = snackbar;

			snackbar.Show();

			// Completes at once and does not wait for the snackbar to close.
			return Task.FromResult((object?)null);
		}
	}
}
