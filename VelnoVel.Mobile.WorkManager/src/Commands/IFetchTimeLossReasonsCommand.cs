using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Looks up the time loss reasons stored on the device.
    /// </summary>
    public interface IFetchTimeLossReasonsCommand : IApplicationCommand<TimeLossReasonLookupContext, ListLookupCommandResult<TimeLossReasonItemViewModel>>
    {
    }
}
