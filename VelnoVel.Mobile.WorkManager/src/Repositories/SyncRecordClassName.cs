/*
 * Holds string constants naming each type of synced record.
 */
namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public static class SyncRecordClassName
    {
        public const string WorkOrder = "WorkOrder";
        /// <summary>
        /// Several values differ from their constant names: WorkOrderDocument is WorkOrderFile,
        /// WorkTask is WorkOrderTask, and WorkTaskLabour is WorkTaskLabourItem.
        /// </summary>
        public const string WorkOrderDocument = "WorkOrderFile";
        public const string WorkOrderDowntime = "WorkOrderDowntime";
        public const string WorkTask = "WorkOrderTask";
        public const string WorkTaskLabour = "WorkTaskLabourItem";
        public const string WorkTaskSpare = "WorkTaskSpare";
    }
}
