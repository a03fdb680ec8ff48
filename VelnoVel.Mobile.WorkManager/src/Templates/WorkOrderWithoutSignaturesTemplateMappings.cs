/*
 * Yields the base work order fields except those whose Input is exactly Signature, SignatureName,
 * ClientSignature or ClientSignatureName, keeping the base order.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoVel.Mobile.Plugins.Pdf;

namespace VelnoVel.Mobile.WorkManager.Templates
{
	public class WorkOrderWithoutSignaturesTemplateMappings : WorkOrderTemplateMappings
	{
		public override List<ITemplateField> Create(Models.WorkOrder model)
		{
			return base.Create(model).Where(x => x.Input != "Signature" && x.Input != "SignatureName" && x.Input != "ClientSignature" && x.Input != "ClientSignatureName")
							   .ToList();
		}
	}
}
