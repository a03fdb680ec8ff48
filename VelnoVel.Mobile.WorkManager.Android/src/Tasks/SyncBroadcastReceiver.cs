/*
 * Receives the broadcasts from the sync notification's delete intent and refresh button and passes
 * each to the ISyncNotifier resolved from the container.
 */
using Android.App;
using Android.Content;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Tasks;
using VelnoVel.Mobile.WorkManager.Sync;

namespace VelnoVel.Mobile.WorkManager.Tasks
{
	[BroadcastReceiver(Name = "velnovel.mobile.workmanager.tasks.SyncBroadcastReceiver")]
	public class SyncBroadcastReceiver : MxpBroadcastReceiver
	{
		protected override void OnExecute(Context context, Intent intent)
		{
			// Any other action is ignored.
			if (intent.Action == SyncNotificationBuilder.ActionSyncProgressDismiss)
			{
				Mxp.Logger.Debug("SyncBroadcastReceiver: User dismissed notification");
				Mxp.IoC.Resolve<ISyncNotifier>().Dismiss();
			}
			else if (intent.Action == SyncNotificationBuilder.ActionSyncProgressRefresh)
			{
				Mxp.Logger.Debug("SyncBroadcastReceiver: User refreshed notification");
				Mxp.IoC.Resolve<ISyncNotifier>().Refresh();
			}
		}
	}
}
