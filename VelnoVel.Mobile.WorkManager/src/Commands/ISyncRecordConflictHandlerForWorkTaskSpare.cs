namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Sync record conflict handler for WorkTaskSpare records.
    /// </summary>
    public interface ISyncRecordConflictHandlerForWorkTaskSpare : ISyncRecordConflictHandler
    {
    }
}
