using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Saves downloaded labour records and the staff members they name.
    /// </summary>
    public interface ISaveLabourDownloadsCommand : IApplicationCommand<SaveDownloadsContext<WorkTaskLabour>, ApplicationCommandResult>
    {
    }
}
