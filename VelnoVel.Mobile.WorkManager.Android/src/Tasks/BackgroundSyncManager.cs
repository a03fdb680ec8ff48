/*
 * Starts background sync scheduling by handing the options to SyncIntentService with the
 * application context.
 */
using Android.App;
using VelnoVel.Mobile.WorkManager.Sync;

namespace VelnoVel.Mobile.WorkManager.Tasks
{
	public class BackgroundSyncManager : IBackgroundSyncManager
	{
		public void ScheduleBackgroundSync(SyncOptions options)
		{
			SyncIntentService.ScheduleSync(Application.Context, options);
		}
	}
}
