using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Looks up warehouses for a spare.
    /// </summary>
    public interface IFetchWarehousesCommand : IApplicationCommand<WarehouseLookupContext, ListLookupCommandResult<WarehousesItemViewModel>>
    {
    }
}
