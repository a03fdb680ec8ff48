/*
 * Approves work task spares in the background by copying each selected spare's required quantity
 * into its approved quantity. The class supplies the overridable pieces of
 * TaskSpareBackgroundTaskBase: which spares qualify, how each one is updated, the log line, the
 * count message format, and a completion hook that publishes ApproveTaskSparesCompletedEvent
 * through Messenger.
 */
using System;
using System.Collections.Generic;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.Tasks
{
    /// <summary>
    /// Adds nothing to TaskSparesBackgroundTaskContext; it only gives the approve task its own
    /// context type argument.
    /// </summary>
    public class ApproveTaskSparesBackgroundTaskContext : TaskSparesBackgroundTaskContext
    {
        public ApproveTaskSparesBackgroundTaskContext(WorkOrder workOrder, List<int> workTaskSpareIds) : base(workOrder, workTaskSpareIds)
        {
        }
    }

    public class ApproveTaskSparesBackgroundTask : TaskSpareBackgroundTaskBase<ApproveTaskSparesBackgroundTaskContext>
    {
        public ApproveTaskSparesBackgroundTask(IOfflineStore offlineStore)
            : base(offlineStore)
        {
        }

        /// <summary>
        /// Only spares whose approved quantity differs from the required one are picked. A null
        /// quantity only matches another null. Equals on doubles is exact, so 2.0 against
        /// 2.0000001 counts as different and will be approved.
        /// </summary>
        protected override Func<WorkTaskSpare, bool> Filter
        {
            get { return spare => !Nullable.Equals(spare.QuantityApproved, spare.QuantityRequired); }
        }

        protected override string LogMessage
        {
            // Reads CurrentContext, so a context must already be set. The count is of the
            // requested ids, not of the spares that pass Filter.
            get { return string.Format("Approve Work Task Spares BackgroundTask: WorkOrder [{0}] for {1} spares", CurrentContext.WorkOrder.Code, CurrentContext.WorkTaskSpareIds.Count); }
        }

        protected override string MessageCountFormatString
        {
            get { return AppResources.ApprovedSpareCount; }
        }

        protected override Action<WorkTaskSpare> UpdateSpare
        {
            // After this copy, Filter is false for the spare, so a second run over the same ids
            // picks none of them. A null requirement gives a null approval.
            get { return spare => spare.QuantityApproved = spare.QuantityRequired; }
        }

        protected override void OnBackgroundTaskCompleted(Notification results, string updateMessage)
        {
            Messenger.Publish(new ApproveTaskSparesCompletedEvent(this,
                                                                  new TaskSparesUpdatedCompletedEventArgs(CurrentContext.WorkOrder, results,
                                                                                                          updateMessage)));
        }
    }
}
