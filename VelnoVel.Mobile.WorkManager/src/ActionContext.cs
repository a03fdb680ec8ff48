/*
 * Carries a work order id, fixed at construction, together with system options that callers may
 * later replace.
 */
using VelnoVel.Mobile.Core;

using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager
{
	public class ActionContext
	{
		public ActionContext(int workOrderId, SystemOptions systemOptions)
		{
			WorkOrderId = workOrderId;
			SystemOptions = systemOptions;
		}

		public SystemOptions SystemOptions { get; set; }

		public int WorkOrderId { get; }
	}
}
