using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Looks up units of measurement for a spare.
    /// </summary>
    public interface IFetchUnitsOfMeasurementCommand : IApplicationCommand<UnitOfMeasurementLookupContext, ListLookupCommandResult<UnitOfMeasurementItemViewModel>>
    {
    }
}
