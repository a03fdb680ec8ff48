/*
 * Supplies four sets of template mappings: System and WorkOrder both map WorkOrder data, while
 * WorkTask and WorkTaskSpare map their own models.
 */
using VelnoVel.Mobile.Plugins.Pdf;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Pdf
{
    public interface ITemplateMappingRegistry
    {
        ITemplateMappings<WorkOrder> System { get; }
        ITemplateMappings<WorkOrder> WorkOrder { get; }
        ITemplateMappings<WorkTask> WorkTask { get; }
        ITemplateMappings<WorkTaskSpare> WorkTaskSpare { get; }
    }
}
