/*
 * Bundles a work order with the ids of its work tasks. Both are set once in the constructor, and
 * the list is kept as passed, not copied.
 */
using System.Collections.Generic;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Tasks
{
    public class CompleteWorkTasksBackgroundTaskContext
    {
        public CompleteWorkTasksBackgroundTaskContext(WorkOrder workOrder, IList<int> workTaskIds)
        {
            WorkOrder = workOrder;
            WorkTaskIds = workTaskIds;
        }

        public WorkOrder WorkOrder { get; }
        public IList<int> WorkTaskIds { get; }
    }
}
