/*
 * Matches DefaultTemplateMappingRegistry except in the WorkOrder slot, which uses
 * WorkOrderWithoutSignaturesTemplateMappings. The system, task and task spare slots use the same
 * types, and each mapping object is created once per registry instance.
 */
using VelnoVel.Mobile.Plugins.Pdf;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Templates;

namespace VelnoVel.Mobile.WorkManager.Pdf
{
	public class NoSignaturesTemplateRegistry : ITemplateMappingRegistry
	{
		public NoSignaturesTemplateRegistry()
		{
			System = new SystemTemplateMappings();
			WorkOrder = new WorkOrderWithoutSignaturesTemplateMappings();
			WorkTask = new WorkTaskTemplateMappings();
			WorkTaskSpare = new WorkTaskSpareTemplateMappings();
		}

		public ITemplateMappings<WorkOrder> System { get; }
		public ITemplateMappings<WorkOrder> WorkOrder { get; }
		public ITemplateMappings<WorkTask> WorkTask { get; }
		public ITemplateMappings<WorkTaskSpare> WorkTaskSpare { get; }
	}
}
