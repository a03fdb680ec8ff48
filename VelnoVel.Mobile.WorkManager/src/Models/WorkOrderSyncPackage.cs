/*
 * Bundles one work order with the child records that travel with it, offers id lookups into three
 * of the child lists, and stamps the work order's server id onto the children.
 * FlowServerWorkOrderIdToDetails reads WorkOrder.ServerId, so it has to run after that id is set
 * and after the child lists are filled; records added afterwards keep their old value.
 */
using System.Collections.Generic;
using System.Linq;

namespace VelnoVel.Mobile.WorkManager.Models
{
	public class WorkOrderSyncPackage
	{
		public List<WorkOrderChangeLogEntry> ChangeLog { get; set; }
		public List<WorkOrderDocument> Documents { get; set; }
		public List<WorkTaskLabour> Labour { get; set; }
		public List<WorkTaskSpare> Spares { get; set; }
		public List<WorkTask> Tasks { get; set; }
		public WorkOrder WorkOrder { get; set; }
		public List<WorkOrderDowntime> WorkOrderDowntimes { get; set; }

		/// <summary>
		/// Each Find method returns null when its list is null or nothing matches, and returns the
		/// first match when ids repeat.
		/// </summary>
		public WorkTaskLabour FindLabourRecord(int labourId)
		{
			return Labour?.FirstOrDefault(x => x.Id == labourId);
		}

		public WorkTaskSpare FindSpareRecord(int spareId)
		{
			return Spares?.FirstOrDefault(x => x.Id == spareId);
		}

		public WorkOrderDowntime FindWorkOrderDowntimeRecord(int workOrderDowntimeId)
		{
			return WorkOrderDowntimes?.FirstOrDefault(x => x.Id == workOrderDowntimeId);
		}

		/// <summary>
		/// Returns without changes when WorkOrder or its ServerId is null. Otherwise, a ServerId of
		/// 42 sets 42 on every document, task, labour, spare and downtime, under three different
		/// property names. ChangeLog entries are left as they are, and null lists are skipped.
		/// </summary>
		public void FlowServerWorkOrderIdToDetails()
		{
			if (WorkOrder?.ServerId == null) return;
			long serverId = WorkOrder.ServerId.Value;

			// documents
			if (Documents != null)
			{
				foreach (WorkOrderDocument workOrderDocument in Documents)
				{
					workOrderDocument.ServerWorkOrderId = serverId;
				}
			}

			// tasks
			if (Tasks != null)
			{
				foreach (WorkTask workTask in Tasks)
				{
					workTask.ServerWorkOrderId = serverId;
				}
			}

			// labour
			if (Labour != null)
			{
				foreach (WorkTaskLabour workTaskLabour in Labour)
				{
					workTaskLabour.ServerWorkOrderId = serverId;
				}
			}

			// spare parts
			if (Spares != null)
			{
				foreach (WorkTaskSpare workTaskSpare in Spares)
				{
					workTaskSpare.WorkOrderServerId = serverId;
				}
			}

			//downtimes
			if (WorkOrderDowntimes != null)
			{
				foreach (WorkOrderDowntime workOrderDowntime in WorkOrderDowntimes)
				{
					workOrderDowntime.ParentServerId = serverId;
				}
			}
		}
	}
}
