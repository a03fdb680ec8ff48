/*
 * Pairs a work order with a shared document as the input for creating a work order document; both
 * are stored as passed.
 */
namespace VelnoVel.Mobile.WorkManager.Commands
{
    using Models;

    public class CreateWorkOrderDocumentCommandContext
    {
        public CreateWorkOrderDocumentCommandContext(
            WorkOrder workOrder,
            SharedDocument sharedDocument)
        {
            WorkOrder = workOrder;
            SharedDocument = sharedDocument;
        }

        public SharedDocument SharedDocument { get; }
        public WorkOrder WorkOrder { get; }
    }
}
