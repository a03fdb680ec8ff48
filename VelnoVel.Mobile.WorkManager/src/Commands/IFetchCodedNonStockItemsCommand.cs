using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Looks up coded non-stock items for a spare.
    /// </summary>
    public interface IFetchCodedNonStockItemsCommand : IApplicationCommand<CodedNonStockItemLookupContext, ListLookupCommandResult<CodedNonStockItemItemViewModel>>
    {
    }
}
