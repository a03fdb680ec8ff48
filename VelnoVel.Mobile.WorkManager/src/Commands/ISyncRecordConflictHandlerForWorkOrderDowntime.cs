namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Sync record conflict handler for WorkOrderDowntime records.
    /// </summary>
    public interface ISyncRecordConflictHandlerForWorkOrderDowntime : ISyncRecordConflictHandler
    {
    }
}
