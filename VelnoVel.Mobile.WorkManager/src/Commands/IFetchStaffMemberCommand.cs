using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Looks up the staff members stored on the device.
    /// </summary>
    public interface IFetchStaffMemberCommand : IApplicationCommand<StaffMemberLookupContext, ListLookupCommandResult<StaffMemberLookupItemViewModel>>
    {
    }
}
