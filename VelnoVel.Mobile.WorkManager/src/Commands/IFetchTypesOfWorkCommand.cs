using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Looks up the types of work stored on the device.
    /// </summary>
    public interface IFetchTypesOfWorkCommand : IApplicationCommand<TypeOfWorkLookupContext, ListLookupCommandResult<TypeOfWorkItemViewModel>>
    {
    }
}
