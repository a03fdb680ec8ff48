using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Looks up failures for failure analysis.
    /// </summary>
    public interface IFetchFailuresCommand : IApplicationCommand<FailureLookupContext, ListLookupCommandResult<FailureItemViewModel>>
    {
    }
}
