using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Looks up repair types for failure analysis.
    /// </summary>
    public interface IFetchRepairTypesCommand : IApplicationCommand<RepairTypeLookupContext, ListLookupCommandResult<RepairTypeItemViewModel>>
    {
    }
}
