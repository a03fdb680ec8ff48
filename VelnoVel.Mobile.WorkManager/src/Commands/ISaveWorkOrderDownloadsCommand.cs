using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Saves downloaded work orders and the reference data they name.
    /// </summary>
    public interface ISaveWorkOrderDownloadsCommand : IApplicationCommand<SaveDownloadsContext<WorkOrder>, ApplicationCommandResult>
    {
    }
}
