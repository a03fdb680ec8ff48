/*
 * Builds the template fields for a work order: one system field holding the current local time.
 */
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Plugins.Pdf;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;


namespace VelnoVel.Mobile.WorkManager.Templates
{
    public class SystemTemplateMappings : ITemplateMappings<WorkOrder>
    {
        public List<ITemplateField> Create(WorkOrder model)
        {
            // The model argument is never read; the date is taken anew on each call.
            var templateFields = new List<ITemplateField>
            {
                new SystemTemplateField("System_CurrentDate", VelnoVel.Core.SystemTime.LocalNow())
            };
            return templateFields;
        }
    }
}
