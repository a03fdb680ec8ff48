using System.ComponentModel;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Sync
{
    /// <summary>
    /// Defines a sync monitor instance to manage sync processes for the specified context.
    /// </summary>
    public interface ISyncMonitor : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets a value indicating whether this sync monitor is currently running.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this sync monitor is running; otherwise, <c>false</c>.
        /// </value>
        bool IsRunning { get; }

        /// <summary>
        /// Gets a value indicating whether this sync monitor is currently working on a sync.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this sync monitor is syncing; otherwise, <c>false</c>.
        /// </value>
        bool IsSyncing { get; }

        /// <summary>
        /// Gets the sync settings.
        /// </summary>
        /// <value>
        /// The sync settings.
        /// </value>
        SyncSettings Settings { get; }

        /// <summary>
        /// Executes the sync asynchronously performing the specified options.
        /// </summary>
        /// <param name="options">The sync options.</param>
        Task ExecuteSyncAsync(SyncOptions options);

        /// <summary>
        /// Signals a request to cancel any sync process that is in progress.
        /// </summary>
        void RequestSyncCancellation();

        /// <summary>
        /// Starts the sync monitor using the specified sync settings.
        /// </summary>
        void Start(SyncSettings settings);

        /// <summary>
        /// Stops the sync monitor optionally cancelling any active sync. If cancel sync is false, 
        /// active sync will continue to perform in the background until complete. No new sync processes
        /// can be executed until the monitor has been restarted.
        /// </summary>
        /// <param name="cancelSync">if set to <c>true</c> [cancel synchronize].</param>
        void Stop(bool cancelSync = false);
    }
}
