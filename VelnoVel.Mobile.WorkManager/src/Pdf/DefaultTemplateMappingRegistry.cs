/*
 * Supplies the standard PDF template mappings. Constructing the registry builds one new mapping
 * object for each slot. The System slot is typed over WorkOrder, like the WorkOrder slot.
 */
using VelnoVel.Mobile.Plugins.Pdf;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Templates;

namespace VelnoVel.Mobile.WorkManager.Pdf
{
	public class DefaultTemplateMappingRegistry : ITemplateMappingRegistry
	{
		public DefaultTemplateMappingRegistry()
		{
			System = new SystemTemplateMappings();
			WorkOrder = new WorkOrderTemplateMappings();
			WorkTask = new WorkTaskTemplateMappings();
			WorkTaskSpare = new WorkTaskSpareTemplateMappings();
		}

		public ITemplateMappings<WorkOrder> System { get; }
		public ITemplateMappings<WorkOrder> WorkOrder { get; }
		public ITemplateMappings<WorkTask> WorkTask { get; }
		public ITemplateMappings<WorkTaskSpare> WorkTaskSpare { get; }
	}
}
