using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Looks up the components of an asset for the failed component list.
    /// </summary>
    public interface IFetchAssetComponentsCommand : IApplicationCommand<AssetComponentLookupContext, ListLookupCommandResult<AssetComponentItemViewModel>>
    {
    }
}
