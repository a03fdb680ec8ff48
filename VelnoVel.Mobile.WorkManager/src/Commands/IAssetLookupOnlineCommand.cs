namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Searches the server for assets by barcode or free text.
    /// </summary>
    public interface IAssetLookupOnlineCommand : IApplicationCommand<AssetLookupOnlineCommandContext, AssetLookupOnlineCommandResult>
    {
    }
}
