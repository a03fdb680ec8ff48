namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Sync record conflict handler for WorkTask records.
    /// </summary>
    public interface ISyncRecordConflictHandlerForWorkTask : ISyncRecordConflictHandler
    {
    }
}
