namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Fetches the details of one asset component from the server.
    /// </summary>
    public interface IFetchAssetComponentInfoCommand : IApplicationCommand<AssetComponentInfoCommandContext, AssetComponentInfoCommandResult>
    {
    }
}
