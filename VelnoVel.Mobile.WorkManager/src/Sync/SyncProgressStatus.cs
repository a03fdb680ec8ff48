namespace VelnoVel.Mobile.WorkManager.Sync
{
    /// <summary>
    /// Defines the current synchronisation status
    /// </summary>
    public enum SyncProgressStatus
    {
        /// <summary>
        /// The synchronisation process has commenced
        /// </summary>
        Started,
        /// <summary>
        /// The synchronisation process is downloading
        /// </summary>
        Downloading,
        /// <summary>
        /// The synchronisation process is uploading
        /// </summary>
        Uploading,
        /// <summary>
        /// The synchronisation process has completed
        /// </summary>
        Completed,
        /// <summary>
        /// The synchronisation process has been cancelled
        /// </summary>
        Cancelled,
        /// <summary>
        /// The synchronisation process has failed
        /// </summary>
        Failed,
        /// <summary>
        /// The synchronisation process has not started
        /// </summary>
        NotStarted
    }
}
