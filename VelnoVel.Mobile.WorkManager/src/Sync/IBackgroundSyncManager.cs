namespace VelnoVel.Mobile.WorkManager.Sync
{
    /// <summary>
    /// Defines a manager instance that provides background sync management
    /// </summary>
    public interface IBackgroundSyncManager
    {
        /// <summary>
        /// Schedules a background sync using the specified sync settings.
        /// </summary>
        /// <param name="syncOptions">The sync options.</param>
        void ScheduleBackgroundSync(SyncOptions syncOptions);
    }
}
