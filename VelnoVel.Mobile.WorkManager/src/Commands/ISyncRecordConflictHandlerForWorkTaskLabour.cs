namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Sync record conflict handler for WorkTaskLabour records.
    /// </summary>
    public interface ISyncRecordConflictHandlerForWorkTaskLabour : ISyncRecordConflictHandler
    {
    }
}
