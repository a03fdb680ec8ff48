using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Sync
{
    /// <summary>
    /// Defines the required behaviour for a synchronisation task designed to be executed in the background.
    /// </summary>
    public interface IBackgroundSyncTask
    {
        /// <summary>
        /// Executes the sync task that is scheduled to run in the background.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="syncOptions">The sync options.</param>
        Task ExecuteSync(SyncSettings settings, SyncOptions syncOptions);
    }
}
