/*
 * Locates an error: a fixed classification and connection id, plus optional, settable ids for the
 * work order and for a document, labour, spare, task or downtime.
 */
namespace VelnoVel.Mobile.WorkManager
{
    public interface IErrorPath
    {
        ErrorClassification Classification { get; }
        int? DocumentId { get; set; }
        int? LabourId { get; set; }
        int? SpareId { get; set; }
        int? TaskId { get; set; }
        int UserProfileConnectionId { get; }
        int? WorkOrderDowntimeId { get; set; }
        int? WorkOrderId { get; set; }
    }
}
