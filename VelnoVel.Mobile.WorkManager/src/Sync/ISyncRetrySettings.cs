namespace VelnoVel.Mobile.WorkManager.Sync
{
    /// <summary>
    /// Defines download retry settings
    /// </summary>
    public interface ISyncRetrySettings
    {
        /// <summary>
        /// Gets the download retry count.
        /// </summary>
        /// <value>
        /// The download retry count.
        /// </value>
        int DownloadRetryCount { get; }

        /// <summary>
        /// Gets the download retry increment.
        /// </summary>
        /// <value>
        /// The download retry increment.
        /// </value>
        int DownloadRetryIncrement { get; }
    }
}
