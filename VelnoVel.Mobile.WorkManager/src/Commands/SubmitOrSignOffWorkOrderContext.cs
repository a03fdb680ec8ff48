/*
 * Carries a work order and system options for a submit or sign-off step; the work order is checked
 * with Check.ArgumentNotNull, while system options are stored unchecked.
 */
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Commands
{
	public class SubmitOrSignOffWorkOrderContext
	{
		public SubmitOrSignOffWorkOrderContext(WorkOrder workOrder, SystemOptions systemOptions)
		{
			VelnoVel.Core.Check.ArgumentNotNull(workOrder);

			WorkOrder = workOrder;
			SystemOptions = systemOptions;
		}

		public SystemOptions SystemOptions { get; }
		public WorkOrder	 WorkOrder { get; }
	}
}
