namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Saves one batch of server downloads on the device.
    /// </summary>
    public interface ISyncServerDownloadsCommand : IApplicationCommand<SyncServerDownloadsContext, ApplicationCommandResult>
    {
    }
}
