namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Sync record conflict handler for WorkOrderDocument records.
    /// </summary>
    public interface ISyncRecordConflictHandlerForWorkOrderDocument : ISyncRecordConflictHandler
    {
    }
}
