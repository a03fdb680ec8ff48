using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Saves downloaded work order downtimes with their time loss reasons.
    /// </summary>
    public interface ISaveWorkOrderDowntimesDownloadsCommand : IApplicationCommand<SaveDownloadsContext<WorkOrderDowntime>, ApplicationCommandResult>
    {
    }
}
