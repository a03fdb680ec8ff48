using Android.App;
using Android.Content;

using AndroidX.Core.App;

using VelnoVel.Mobile.Core;

namespace VelnoVel.Mobile.WorkManager.Sync
{
	/// <summary>
	/// This class provides an interface to update the user during the Sync process about progress,
	/// as well as to signal to the user the result of the sync.
	/// </summary>
	public class SyncNotifier : SyncNotifierBase
	{
		/// <summary>
		/// Progress and result use different ids so the result alert does not replace the progress
		/// one.
		/// </summary>
		private const int ProgressAlertId = 0;
		private const int ResultAlertId = 1;

		private readonly SyncNotificationBuilder _builder;
		private NotificationManagerCompat _notificationManager;

		public SyncNotifier()
		{
			// Passed to the base class as the progress notification interval.
			NotifyProgressInterval = 1000;
			_builder = new SyncNotificationBuilder(Application.Context, this);
		}

		private NotificationManagerCompat NotificationManager
		{
			get
			{
				return _notificationManager ??
					(_notificationManager = NotificationManagerCompat.From(Application.Context));
			}
		}

		private bool ShouldShowAlerts
		{
			get { return _builder.ShouldShowAlerts; }
		}

		/// <summary>
		/// With no current sync result the progress alert is simply removed.
		/// </summary>
		public override void Refresh()
		{
			if (SyncResult == null)
			{
				NotificationManager.Cancel(ProgressAlertId);
				return;
			}

			if (IsRunning)
				ShowProgressAlert();
			else
				ShowResultAlert();
		}

		public override void Start(ISyncResult syncResult)
		{
			base.Start(syncResult);

			if (ShouldShowAlerts)
			{
				var notification = _builder.BuildSyncStartAlert(Application.Context);
				NotificationManager.Notify(ProgressAlertId, notification);
			}
		}

		public void ShowSyncNotificationSettings()
		{
			_builder.ShowSyncNotificationSettings();
		}

		protected override void ShowProgressAlert()
		{
			// Nothing is shown until at least one item is counted, which avoids an empty progress
			// bar.
			if (TotalCount > 0)
			{
				var notification = _builder.BuildSyncProgressAlert(Application.Context);
				NotificationManager.Notify(ProgressAlertId, notification);
			}
		}

		private void ShowResultAlert()
		{
			// A user who dismissed the progress notification gets no result alert for that sync.
			if (ShouldShowAlerts && !UserDismissedProgress)
			{
				// The sync is over: its progress alert goes. Success with at most one item each way and
				// no work order changes is treated as unremarkable; anything else leaves a result alert.
				NotificationManager.Cancel(ProgressAlertId);
				if (HasFailed || TotalDownloadCount > 1 || TotalUploadCount > 1 ||
					TotalDownloadUpdatedWorkOrderCount > 0 || TotalDownloadNewWorkOrderCount > 0)
				{
					var notification = _builder.BuildSyncResultAlert(Application.Context);
					NotificationManager.Notify(ResultAlertId, notification);
				}
			}
		}
	}
}
