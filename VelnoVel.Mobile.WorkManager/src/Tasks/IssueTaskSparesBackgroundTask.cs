/*
 * Marks the approved quantity of each selected spare as used, supplying the filter, update, log
 * text and completion event to the shared spare task.
 */
using System;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;

namespace VelnoVel.Mobile.WorkManager.Tasks
{
	public class IssueTaskSparesBackgroundTask : TaskSpareBackgroundTaskBase<IssueTaskSparesBackgroundTaskContext>
	{
		public IssueTaskSparesBackgroundTask(IOfflineStore offlineStore) : base(offlineStore)
		{
		}

		protected override Func<WorkTaskSpare, bool> Filter =>
			spare => !Nullable.Equals(spare.QuantityUsed, spare.QuantityApproved);

		protected override string LogMessage => $"Issue Work Task Spares BackgroundTask: WorkOrder [{CurrentContext.WorkOrder.Code}] for {CurrentContext.WorkTaskSpareIds.Count} spares";

		protected override string MessageCountFormatString => Resources.AppResources.IssuedSpareCount;

		protected override Action<WorkTaskSpare> UpdateSpare => spare => spare.QuantityUsed = spare.QuantityApproved;

		protected override void OnBackgroundTaskCompleted(Notification results, string updateMessage)
		{
			Mxp.Messenger.Publish(new IssueTaskSparesCompletedEvent(this, new TaskSparesUpdatedCompletedEventArgs(CurrentContext.WorkOrder, results, updateMessage)));
		}
	}
}
