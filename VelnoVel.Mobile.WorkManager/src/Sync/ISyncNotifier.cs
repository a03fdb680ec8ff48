using System;

namespace VelnoVel.Mobile.WorkManager.Sync
{
    /// <summary>
    /// Defines a sync notifier instance to show notifications
    /// </summary>
    public interface ISyncNotifier : ISyncResult
    {
        /// <summary>
        /// Gets or sets the notify progress interval.
        /// </summary>
        /// <value>
        /// The notify progress interval.
        /// </value>
        int? NotifyProgressInterval { get; set; }

        /// <summary>
        /// Gets the running time.
        /// </summary>
        /// <value>
        /// The running time.
        /// </value>
        TimeSpan? RunningTime { get; }

        /// <summary>
        /// Dismisses this instance.
        /// </summary>
        void Dismiss();

        /// <summary>
        /// Refreshes the notification.
        /// </summary>
        void Refresh();

        /// <summary>
        /// Starts the sync monitoring show notifications.
        /// </summary>
        /// <param name="syncResult">The sync result.</param>
        void Start(ISyncResult syncResult);
    }
}
