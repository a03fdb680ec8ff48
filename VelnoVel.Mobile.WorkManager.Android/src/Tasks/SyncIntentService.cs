/*
 * Schedules and runs the background sync. ScheduleSync sets a repeating wall-clock alarm that
 * starts this service, and each run checks the sync setting, builds SyncSettings from app settings
 * and awaits the sync task.
 */
using Android.App;
using Android.Content;
using System;
using System.Threading.Tasks;

using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Tasks;
using VelnoVel.Mobile.WorkManager.Sync;

namespace VelnoVel.Mobile.WorkManager.Tasks
{
	[Service(Name = "velnovel.mobile.workmanager.tasks.SyncIntentService")]
	public class SyncIntentService : MxpIntentService
	{
		public SyncIntentService() : base("SyncIntentService")
		{
		}

		public IBackgroundSyncTask SyncTask
		{
			get { return Mxp.IoC.Resolve<IBackgroundSyncTask>(); }
		}

		private AppSettings Settings
		{
			get { return (AppSettings)Mxp.App.Settings; }
		}

		public static void ScheduleSync(Context context, SyncOptions options)
		{
			Mxp.Logger.Info($"Sync: Scheduling. Delay={options.DelayedExecutionInMinutes} min");

			var intent = new Intent(context, typeof(SyncIntentService));
			// CancelCurrent replaces any earlier pending intent for this service, so repeated
			// scheduling keeps one schedule.
			var pendingIntent = PendingIntent.GetService(context, 0, intent, PendingIntentFlags.CancelCurrent);

			Java.Util.Calendar calendar = Java.Util.Calendar.Instance;
			// Example: delay 5 and interval 30 gives a first run five minutes from now, then every
			// 1,800,000 ms.
			calendar.Add(Java.Util.CalendarField.Minute, options.DelayedExecutionInMinutes);

			long firstMillis = calendar.TimeInMillis;

			long intervalMillis = (long)TimeSpan.FromMinutes(((AppSettings)Mxp.App.Settings).SyncIntervalMinutes).TotalMilliseconds;

			AlarmManager alarm = (AlarmManager)context.GetSystemService(Context.AlarmService);
			// Rtc uses wall-clock time and does not wake a sleeping device.
			alarm.SetRepeating(AlarmType.Rtc, firstMillis, intervalMillis, pendingIntent);
		}

		protected override async Task OnExecute(Intent intent)
		{
			Mxp.Logger.Info("Sync: Running BACKGROUND Sync Service...");

			try
			{
				// Settings are read on every run, so switching sync off stops work at the next
				// alarm without cancelling it.
				if (Settings.SyncOn)
				{
					var settings = new SyncSettings(Settings.SyncWifiOnly, Settings.SyncDocumentsWifiOnly, Settings.SyncIntervalMinutes);
					await SyncTask.ExecuteSync(settings, new SyncOptions()).ConfigureAwait(false);
				}
				else
				{
					Mxp.Logger.Info("Sync: Skipping Background Sync as Sync setting is turned off");
				}
			}
			catch (Exception ex)
			{
				Mxp.Logger.Error("Sync: Error during background sync", ex);
			}
		}
	}
}
