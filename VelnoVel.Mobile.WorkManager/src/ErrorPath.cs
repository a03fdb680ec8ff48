/*
 * Builds the location records that tie an error to a user profile connection and, for work order
 * errors, to the specific record involved. Each of ErrorPathBuilder's factory methods creates an
 * ErrorPath with a fixed classification and then fills in only the optional ids that matter for
 * that kind of record. Authentication, general and settings paths carry just the connection id.
 * Every other factory uses the WorkOrder classification, so the set of non-null ids is what tells
 * a work order, task, labour, spare, document or downtime path apart.
 */
namespace VelnoVel.Mobile.WorkManager
{
    public static class ErrorPathBuilder
    {
        public static IErrorPath ForAuthentication(int userProfileConnectionId)
        {
            return new ErrorPath(userProfileConnectionId, ErrorClassification.Authentication);
        }

        public static IErrorPath ForDocument(int userProfileConnectionId, int workOrderId, int documentId)
        {
            return new ErrorPath(userProfileConnectionId, ErrorClassification.WorkOrder)
            {
                WorkOrderId = workOrderId,
                DocumentId = documentId,
            };
        }

        public static IErrorPath ForGeneral(int userProfileConnectionId)
        {
            return new ErrorPath(userProfileConnectionId, ErrorClassification.General);
        }

        public static IErrorPath ForSettings(int userProfileConnectionId)
        {
            return new ErrorPath(userProfileConnectionId, ErrorClassification.Settings);
        }

        public static IErrorPath  ForTask(int userProfileConnectionId, int workOrderId, int taskId)
        {
            return new ErrorPath(userProfileConnectionId, ErrorClassification.WorkOrder)
            {
                WorkOrderId = workOrderId,
                TaskId = taskId,
            };
        }

        /// <summary>
        /// The task id is nullable only here, so a labour path may name a work order and a labour
        /// entry with no task.
        /// </summary>
        public static IErrorPath ForTaskLabour(int userProfileConnectionId, int workOrderId, int? taskId, int taskLabourId)
        {
            return new ErrorPath(userProfileConnectionId, ErrorClassification.WorkOrder)
            {
                WorkOrderId = workOrderId,
                TaskId = taskId,
                LabourId = taskLabourId,
            };
        }

        /// <summary>
        /// Only WorkOrderId and SpareId are set, and TaskId stays null.
        /// </summary>
        public static IErrorPath ForTaskSpare(int userProfileConnectionId, int workOrderId, int taskSpareId)
        {
            return new ErrorPath(userProfileConnectionId, ErrorClassification.WorkOrder)
            {
                WorkOrderId = workOrderId,
                SpareId = taskSpareId,
            };
        }

        public static IErrorPath ForWorkOrder(int userProfileConnectionId, int workOrderId)
        {
            return new ErrorPath(userProfileConnectionId, ErrorClassification.WorkOrder)
            {
                WorkOrderId = workOrderId,
            };
        }

        public static IErrorPath ForWorkOrderDowntime(int userProfileConnectionId, int workOrderId, int workOrderDowntimeId)
        {
            return new ErrorPath(userProfileConnectionId, ErrorClassification.WorkOrder)
            {
                WorkOrderId = workOrderId,
                WorkOrderDowntimeId = workOrderDowntimeId,
            };
        }
    }

    public class ErrorPath : IErrorPath
    {
        /// <summary>
        /// Classification and the connection id are fixed here and read-only afterwards; the
        /// optional ids start null and are filled through object initializers.
        /// </summary>
        public ErrorPath(int userProfileConnectionId, ErrorClassification classification)
        {
            Classification = classification;
            UserProfileConnectionId = userProfileConnectionId;
        }

        public ErrorClassification Classification { get; }

        /// <summary>
        /// Each optional id stays null unless a factory sets it, and a null means the path does not
        /// reach that level.
        /// </summary>
        public int? DocumentId { get; set; }

        public int? LabourId { get; set; }

        public int? SpareId { get; set; }

        public int? TaskId { get; set; }

        public int UserProfileConnectionId { get; }

        public int? WorkOrderDowntimeId { get; set; }

        public int? WorkOrderId { get; set; }
    }
}
