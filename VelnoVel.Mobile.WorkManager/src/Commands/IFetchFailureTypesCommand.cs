using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Looks up failure types for failure analysis.
    /// </summary>
    public interface IFetchFailureTypesCommand : IApplicationCommand<FailureTypeLookupContext, ListLookupCommandResult<FailureTypeItemViewModel>>
    {
    }
}
