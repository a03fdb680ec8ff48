using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Looks up root causes for failure analysis.
    /// </summary>
    public interface IFetchRootCausesCommand : IApplicationCommand<RootCauseLookupContext, ListLookupCommandResult<RootCauseItemViewModel>>
    {
    }
}
