using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Looks up suppliers for a spare.
    /// </summary>
    public interface IFetchSuppliersCommand : IApplicationCommand<SupplierLookupContext, ListLookupCommandResult<SupplierItemViewModel>>
    {
    }
}
