/*
 * Wraps a WorkManagerContext as the Data of an operation context and adds no behavior of its own.
 */
using VelnoVel.Mobile.Core;

namespace VelnoVel.Mobile.WorkManager
{
    public class WorkManagerOperation : IOperationContext<WorkManagerContext>
    {
        public WorkManagerOperation(WorkManagerContext context)
        {
            Data = context;
        }

        public WorkManagerContext Data { get; }
    }
}
