/*
 * Describes which part of a work order a conflict concerns. The factories always give the work
 * order and the user profile connection, and at most one child id (document, downtime, task,
 * labour or spare) narrows the context. Each factory fills that one child id plus the optional
 * offline-change flag and server id, leaving the rest null. The setters stay public, so callers
 * can change fields after creation.
 */
namespace VelnoVel.Mobile.WorkManager.Commands
{
    public class WorkOrderConflictContext
    {
        /// <summary>
        /// Null when the factory was given no value, so the flag has three states rather than
        /// defaulting to false.
        /// </summary>
        public bool? HasOfflineChanges { get; set; }

        /// <summary>
        /// Optional server-side id, left null unless the factory call supplies one.
        /// </summary>
        public long? ServerId { get; set; }

        public int UserProfileConnectionId { get; set; }

        public int? WorkDocumentId { get; set; }

        public int? WorkOrderDowntimeId { get; set; }

        public int WorkOrderId { get; set; }

        public int? WorkTaskId { get; set; }

        public int? WorkTaskLabourId { get; set; }

        public int? WorkTaskSpareId { get; set; }

        /// <summary>
        /// With every child id null, the context refers to the work order itself.
        /// </summary>
        public static WorkOrderConflictContext CreateForWorkOrder(int userProfileConnectionId, int workOrderId,
            bool? hasOfflineChanges = null, long? serverId = null)
        {
            return new WorkOrderConflictContext
            {
                UserProfileConnectionId = userProfileConnectionId,
                WorkOrderId = workOrderId,
                HasOfflineChanges = hasOfflineChanges,
                ServerId = serverId
            };
        }

        /// <summary>
        /// The parameter is named documentId but is stored in WorkDocumentId.
        /// </summary>
        public static WorkOrderConflictContext CreateForWorkOrderDocument(int userProfileConnectionId, int workOrderId,
            int documentId, bool? hasOfflineChanges = null, long? serverId = null)
        {
            return new WorkOrderConflictContext
            {
                UserProfileConnectionId = userProfileConnectionId,
                WorkOrderId = workOrderId,
                WorkDocumentId = documentId,
                HasOfflineChanges = hasOfflineChanges,
                ServerId = serverId
            };
        }

        public static WorkOrderConflictContext CreateForWorkOrderDowntime(int userProfileConnectionId, int workOrderId,
            int workOrderDowntimeId, bool? hasOfflineChanges = null, long? serverId = null)
        {
            return new WorkOrderConflictContext
            {
                UserProfileConnectionId = userProfileConnectionId,
                WorkOrderId = workOrderId,
                WorkOrderDowntimeId = workOrderDowntimeId,
                HasOfflineChanges = hasOfflineChanges,
                ServerId = serverId
            };
        }

        /// <summary>
        /// Task contexts carry WorkTaskId alone; no labour or spare id is set.
        /// </summary>
        public static WorkOrderConflictContext CreateForWorkTask(int userProfileConnectionId, int workOrderId,
            int workTaskId, bool? hasOfflineChanges = null, long? serverId = null)
        {
            return new WorkOrderConflictContext
            {
                UserProfileConnectionId = userProfileConnectionId,
                WorkOrderId = workOrderId,
                WorkTaskId = workTaskId,
                HasOfflineChanges = hasOfflineChanges,
                ServerId = serverId
            };
        }

        /// <summary>
        /// The labour factory sets only WorkTaskLabourId, not WorkTaskId, so the parent task is not
        /// carried in the context; the spare factory below does the same with WorkTaskSpareId.
        /// </summary>
        public static WorkOrderConflictContext CreateForWorkTaskLabour(int userProfileConnectionId, int workOrderId,
            int workTaskLabourId, bool? hasOfflineChanges = null, long? serverId = null)
        {
            return new WorkOrderConflictContext
            {
                UserProfileConnectionId = userProfileConnectionId,
                WorkOrderId = workOrderId,
                WorkTaskLabourId = workTaskLabourId,
                HasOfflineChanges = hasOfflineChanges,
                ServerId = serverId
            };
        }

        public static WorkOrderConflictContext CreateForWorkTaskSpare(int userProfileConnectionId, int workOrderId,
            int workTaskSpareId, bool? hasOfflineChanges = null, long? serverId = null)
        {
            return new WorkOrderConflictContext
            {
                UserProfileConnectionId = userProfileConnectionId,
                WorkOrderId = workOrderId,
                WorkTaskSpareId = workTaskSpareId,
                HasOfflineChanges = hasOfflineChanges,
                ServerId = serverId
            };
        }
    }
}
