namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Sync record conflict handler for WorkOrder records.
    /// </summary>
    public interface ISyncRecordConflictHandlerForWorkOrder : ISyncRecordConflictHandler
    {
    }
}
