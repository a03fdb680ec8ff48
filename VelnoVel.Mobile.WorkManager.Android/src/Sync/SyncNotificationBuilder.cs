/*
 * Builds the Android notifications shown while a sync runs and when it ends, taking all text,
 * counts and failure state from the ISyncNotifier passed in. On API 26 and later the constructor
 * registers a default-importance progress channel and a high-importance result channel: start and
 * progress alerts post to the first and result alerts to the second. The alert, light and
 * vibration checks read the live channel state on those versions and fall back to app settings
 * below them. Progress alerts carry refresh and dismiss intents broadcast to
 * SyncBroadcastReceiver, and every alert's tap relaunches the app.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using AndroidX.Core.App;

using System.Globalization;

using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Theme;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.Tasks;

namespace VelnoVel.Mobile.WorkManager.Sync
{
	public class SyncNotificationBuilder : ContextWrapper
	{
		/// <summary>
		/// SyncBroadcastReceiver matches these actions: dismiss is the delete intent of start and
		/// progress alerts, and refresh is the progress alert's action button.
		/// </summary>
		public const string ActionSyncProgressDismiss = "com.pelnenix.workmanager.action.SYNC_PROGRESS_DISMISS";
		public const string ActionSyncProgressRefresh = "com.pelnenix.workmanager.action.SYNC_PROGRESS_REFRESH";
		private const string NotificationCategoryError = "CATEGORY_ERROR";
		private const string NotificationCategoryProgress = "CATEGORY_PROGRESS";
		private const string NotificationCategoryService = "CATEGORY_SERVICE";
		/// <summary>
		/// Key of the extra set to true on the launch intent behind every alert.
		/// </summary>
		public const string IntentExtraNotificationLaunch = "SyncNotificationLaunch";
		/// <summary>
		/// The first ID serves start and progress alerts, the second result alerts; both are also
		/// used to look the channels up again.
		/// </summary>
		private const string SYNC_CHANNEL = "com.pelnenix.workmanager.sync";
		private const string SYNC_CHANNEL_RESULT = "com.pelnenix.workmanager.syncresult";

		private Color? _backgroundColor;
		private NotificationManager _manager;

		public SyncNotificationBuilder(Context context, ISyncNotifier syncNotifier)
			: base(context)
		{
			SyncNotifier = syncNotifier;

			// Notification channels exist only from API 26; below it the channel properties return
			// null and the Should checks use app settings.
			if ((int)Build.VERSION.SdkInt >= 26)
			{
				var channel = new NotificationChannel(SYNC_CHANNEL, AppResources.SyncNotifications, NotificationImportance.Default)
				{
					Description = AppResources.SyncNotificationsDescriptions
				};

				channel.SetShowBadge(false);
				Manager.CreateNotificationChannel(channel);

				// Reads back the progress channel as the system now holds it;
				// ShowSyncNotificationSettings uses its Id. Below API 26 it stays null.
				Channel = ChannelProgress;

				var resultChannel = new NotificationChannel(SYNC_CHANNEL_RESULT, AppResources.SyncNotifications, NotificationImportance.High)
				{
					Description = AppResources.SyncNotificationsDescriptions
				};

				resultChannel.SetShowBadge(true);
				Manager.CreateNotificationChannel(resultChannel);
			}
		}

		public bool ShouldPlaySound
		{
			get { return Settings.AlertsPlaySound; }
		}

		public bool ShouldShowAlerts
		{
			get
			{
				// Below API 26 the app setting decides; above it, alerts stop only when the user
				// has set the channel's importance to None.
				if (ChannelProgress == null)
					return Settings.AlertsOn;

				return ChannelProgress.Importance != NotificationImportance.None;
			}
		}

		public bool ShouldShowLights
		{
			// Always false below API 26, since there is no channel to ask.
			get { return ChannelProgress?.ShouldShowLights() == true; }
		}

		public bool ShouldVibrate
		{
			get { return ChannelProgress?.ShouldVibrate() ?? Settings.AlertsVibrate; }
		}

		/// <summary>
		/// Resolved on each access, so a changed setting applies to the next alert built.
		/// </summary>
		protected IAppSettings Settings
		{
			get { return Mxp.App.Settings.Cast<IAppSettings>(); }
		}

		private Color BackgroundColor
		{
			get
			{
				if (!_backgroundColor.HasValue)
					_backgroundColor = Colors.CovertBlue400;

				return _backgroundColor.Value;
			}
		}

		private NotificationChannel Channel { get; }

		/// <summary>
		/// Fetched from the manager on every read rather than cached, so changes the user makes to
		/// the channel in system settings are picked up.
		/// </summary>
		private NotificationChannel ChannelProgress
		{
			get
			{
				if ((int)Build.VERSION.SdkInt < 26)
					return null;

				return Manager.GetNotificationChannel(SYNC_CHANNEL);
			}
		}

		private NotificationChannel ChannelResult
		{
			get
			{
				if ((int)Build.VERSION.SdkInt < 26)
					return null;

				return Manager.GetNotificationChannel(SYNC_CHANNEL_RESULT);
			}
		}

		private NotificationManager Manager
		{
			get
			{
				if (_manager == null)
					_manager = (NotificationManager)GetSystemService(NotificationService);

				return _manager;
			}
		}

		private ISyncNotifier SyncNotifier { get; }

		/// <summary>
		/// Builds an indeterminate progress alert (max 0, indeterminate) with a refresh button, the
		/// total count as badge number, and the summary text expanded beneath.
		/// </summary>
		public Notification BuildSyncProgressAlert(Context context)
		{
			var builder = new NotificationCompat.BigTextStyle()
				.BigText(SyncNotifier.BuildSummaryText())
				.SetSummaryText(SyncNotifier.CompletedText + " " + BuildElapsedTimeText());

			var notification = new NotificationCompat.Builder(context, SYNC_CHANNEL)
				.SetProgress(0, 0, true)
				.AddAction(Resource.Drawable.ic_autorenew_white_24dp, AppResources.NotificationSyncRefresh, BuildNotificationRefreshIntent(context))
				.SetContentTitle(AppResources.NotificationSyncTitle)
				.SetSmallIcon(Resource.Drawable.ic_sync_notify)
				.SetColor((int)BackgroundColor)
				.SetContentIntent(BuildLaunchIntent(context))
				.SetCategory(NotificationCategoryProgress)
				.SetPriority(NotificationCompat.PriorityLow)
				.SetAutoCancel(true)
				.SetDeleteIntent(BuildNotificationDismissedIntent(context))
				.SetNumber(SyncNotifier.TotalCount)
				.SetStyle(builder)
				.SetContentText(SyncNotifier.ProgressText)
				.Build();

			return notification;
		}

		/// <summary>
		/// A failure gets the failure text, the failed title, default priority and no summary line;
		/// success gets the completed text plus elapsed time and high priority. Example: lights
		/// off, vibrate and sound on gives Vibrate|Sound.
		/// </summary>
		public Notification BuildSyncResultAlert(Context context)
		{
			// Lights, vibrate and sound defaults are each added only when their setting is on.
			NotificationDefaults defaults = ShouldShowLights ? NotificationDefaults.Lights : 0;
			if (ShouldVibrate)
				defaults = defaults | NotificationDefaults.Vibrate;

			if (ShouldPlaySound)
				defaults = defaults | NotificationDefaults.Sound;

			string description;
			NotificationPriority priority;
			string category;

			if (SyncNotifier.HasFailed)
			{
				description = SyncNotifier.BuildFailureText();
				priority = NotificationPriority.Default;
				category = NotificationCategoryError;
			}
			else
			{
				description = SyncNotifier.CompletedText;
				priority = NotificationPriority.High;
				category = NotificationCategoryProgress;
			}

			var builder = new NotificationCompat.BigTextStyle()
				.BigText(description);

			string title = AppResources.NotificationSyncTitleFailed;
			if (!SyncNotifier.HasFailed)
			{
				builder.SetSummaryText(SyncNotifier.CompletedText + " " + BuildElapsedTimeText());
				title = AppResources.NotificationSyncTitle;
			}

			var notification = new NotificationCompat.Builder(context, SYNC_CHANNEL_RESULT)
				.SetContentTitle(title)
				.SetSmallIcon(Resource.Drawable.ic_sync_notify)
				.SetColor((int)BackgroundColor)
				.SetTicker(AppResources.NotificationSyncTickerTitle)
				.SetContentIntent(BuildLaunchIntent(context))
				.SetCategory(category)
				.SetDefaults((int)defaults)
				.SetPriority((int)priority)
				.SetAutoCancel(true)
				.SetStyle(builder)
				.SetContentText(description)
				.Build();

			return notification;
		}

		/// <summary>
		/// Same indeterminate bar as the progress alert but with no refresh button, count or
		/// expanded text.
		/// </summary>
		public Notification BuildSyncStartAlert(Context context)
		{
			Notification notification = new NotificationCompat.Builder(context, SYNC_CHANNEL)
				.SetProgress(0, 0, true)
				.SetContentTitle(AppResources.NotificationSyncTitle)
				.SetSmallIcon(Resource.Drawable.ic_sync_notify)
				.SetColor((int)BackgroundColor)
				.SetContentIntent(BuildLaunchIntent(context))
				.SetCategory(NotificationCategoryService)
				.SetPriority(NotificationCompat.PriorityLow)
				.SetAutoCancel(true)
				.SetDeleteIntent(BuildNotificationDismissedIntent(context))
				.SetContentText(SyncNotifier.ProgressText)
				.Build();

			return notification;
		}

		/// <summary>
		/// Opens the system settings screen for the progress channel from the current activity;
		/// does nothing below API 26.
		/// </summary>
		public void ShowSyncNotificationSettings()
		{
			if ((int)Build.VERSION.SdkInt >= 26)
			{
				var settings = new Intent("android.settings.CHANNEL_NOTIFICATION_SETTINGS");
				settings.PutExtra("android.provider.extra.APP_PACKAGE", BaseContext.PackageName);
				settings.PutExtra("android.provider.extra.CHANNEL_ID", Channel.Id);
				Mxp.IoC.Resolve<IMxpActivityMonitor>().Activity.StartActivity(settings);
			}
		}

		/// <summary>
		/// Request code 0 with UpdateCurrent means each call refreshes the extras of one shared
		/// pending intent; OneShot lets it fire once.
		/// </summary>
		private static PendingIntent BuildLaunchIntent(Context context)
		{
			var launch = context.PackageManager.GetLaunchIntentForPackage(context.PackageName);
			launch.PutExtra(IntentExtraNotificationLaunch, true);
			return PendingIntent.GetActivity(context, 0, launch, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);
		}

		private static PendingIntent BuildNotificationDismissedIntent(Context context)
		{
			// Dismiss and refresh intents target the same receiver but differ in action, so they
			// stay separate pending intents despite sharing request code 0.
			var syncDismissedIntent = new Intent(context, typeof(SyncBroadcastReceiver));
			syncDismissedIntent.SetAction(ActionSyncProgressDismiss);

			return PendingIntent.GetBroadcast(context, 0, syncDismissedIntent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);
		}

		private static PendingIntent BuildNotificationRefreshIntent(Context context)
		{
			var syncRefreshIntent = new Intent(context, typeof(SyncBroadcastReceiver));
			syncRefreshIntent.SetAction(ActionSyncProgressRefresh);

			return PendingIntent.GetBroadcast(context, 0, syncRefreshIntent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);
		}

		/// <summary>
		/// Only the minutes and seconds parts print: 125 seconds gives "(02:05 min)". With no
		/// running time the null concatenates as empty.
		/// </summary>
		private string BuildElapsedTimeText()
		{
			if (SyncNotifier.RunningTime.HasValue)
				return string.Format(CultureInfo.CurrentUICulture, "({0:mm\\:ss} min)", SyncNotifier.RunningTime);

			return null;
		}
	}
}
