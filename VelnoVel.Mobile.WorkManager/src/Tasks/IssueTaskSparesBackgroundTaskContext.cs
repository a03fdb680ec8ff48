/*
 * Context for a background task that issues spares, passing a work order and spare ids unchanged
 * to the shared spares context.
 */
using System.Collections.Generic;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Tasks
{
    public class IssueTaskSparesBackgroundTaskContext : TaskSparesBackgroundTaskContext
    {
        #region Constructors

        public IssueTaskSparesBackgroundTaskContext(WorkOrder workOrder, List<int> workTaskSpareIds) : base(workOrder, workTaskSpareIds)
        {
        }

        #endregion
    }
}
