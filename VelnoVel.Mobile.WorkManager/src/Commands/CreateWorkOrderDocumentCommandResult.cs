/*
 * Wraps the work order document produced by creation; its property has a public setter, so callers
 * can replace it after construction.
 */
namespace VelnoVel.Mobile.WorkManager.Commands
{
    using Models;

    public class CreateWorkOrderDocumentCommandResult : ApplicationCommandResult
    {
        public CreateWorkOrderDocumentCommandResult(
            WorkOrderDocument document)
        {
            WorkOrderDocument = document;
        }

        public WorkOrderDocument WorkOrderDocument { get; set; }
    }
}
