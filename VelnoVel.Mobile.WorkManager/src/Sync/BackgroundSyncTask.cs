/*
 * Runs one background sync through the shared sync monitor, starting the monitor with the given
 * settings first when it isn't already running.
 */
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;

namespace VelnoVel.Mobile.WorkManager.Sync
{
	public class BackgroundSyncTask : IBackgroundSyncTask
	{
		private readonly ISyncMonitor _syncMonitor;

		public BackgroundSyncTask(ISyncMonitor syncMonitor)
		{
			Check.ArgumentNotNull(syncMonitor, nameof(syncMonitor));

			_syncMonitor = syncMonitor;
		}

		public async Task ExecuteSync(SyncSettings settings, SyncOptions options)
		{
			// Settings are only applied at start-up, so a monitor that is already running keeps
			// the settings it was started with.
			if (!_syncMonitor.IsRunning)
			{
				Mxp.Logger.Debug($"Sync: Starting up Sync Monitor from background sync...");
				_syncMonitor.Start(settings);
			}


			await _syncMonitor.ExecuteSyncAsync(options);

			Mxp.Logger.Debug($"Sync: Returning from Sync Monitor after background sync");
		}
	}
}
