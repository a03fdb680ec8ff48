/*
 * Supplies two fixed retry values through ISyncRetrySettings; neither can be set after
 * construction.
 */
using VelnoVel.Mobile.Plugins.Storage;

namespace VelnoVel.Mobile.WorkManager.Sync
{
	public class SyncRetrySettings : ISyncRetrySettings
	{
		public int DownloadRetryCount { get; } = 4;
		public int DownloadRetryIncrement { get; } = 5;
	}
}
