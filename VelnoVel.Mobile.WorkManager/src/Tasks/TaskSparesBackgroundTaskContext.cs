/*
 * Carries the work order and the spare ids that a spare background task fetches and updates. The
 * work order is also used to build error paths.
 */
using System.Collections.Generic;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Tasks
{
	public abstract class TaskSparesBackgroundTaskContext
	{
		protected TaskSparesBackgroundTaskContext(WorkOrder workOrder, List<int> workTaskSpareIds)
		{
			WorkOrder = workOrder;
			WorkTaskSpareIds = workTaskSpareIds;
		}

		public WorkOrder WorkOrder { get; }
		public List<int> WorkTaskSpareIds { get; }
	}
}
