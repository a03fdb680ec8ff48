namespace VelnoVel.Mobile.Plugins.Storage
{
    /// <summary>
    /// Provides the means to report the progress of the restore or backup process,
    /// to the user interface.
    /// </summary>
    public interface IDbReporter
    {
        /// <summary>
        /// Receives one progress message per step.
        /// </summary>
        void ReportProgress(string message);
    }
}
