/*
 * Plain pair of a work order id and its error count, with no table mapping or change notices.
 */
namespace VelnoVel.Mobile.WorkManager.Models
{
  public class WorkOrderErrorCount
  {
    public WorkOrderErrorCount()
    {
    }

    public WorkOrderErrorCount( int workOrderId, int errorCount )
    {
      WorkOrderId = workOrderId;
      ErrorCount = errorCount;
    }

    public int ErrorCount { get; set; }

    public int WorkOrderId { get; set; }
  }
}
