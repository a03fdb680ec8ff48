namespace VelnoVel.Mobile.WorkManager.Sync
{
    /// <summary>
    /// Defines a sync monitor object
    /// </summary>
    public interface ISyncEventsMonitor
    {
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        void Dispose();
    }
}
