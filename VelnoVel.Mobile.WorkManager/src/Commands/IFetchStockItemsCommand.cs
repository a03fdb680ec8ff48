using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Looks up stock items of a warehouse for a spare.
    /// </summary>
    public interface IFetchStockItemsCommand : IApplicationCommand<StockItemLookupContext, ListLookupCommandResult<StockItemItemViewModel>>
    {
    }
}
