/*
 * Contract for a searchable, refreshable staff list. Its assign command receives the chosen
 * StaffMemberItemViewModel as its parameter.
 */
using MvvmCross.Commands;
using VelnoVel.Mobile.Core.ViewModels;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface ILabourStaffLookupViewModel : IMxpViewModel
    {
        bool SearchOpen { get; set; }
        string SearchText { get; set; }
        IMvxAsyncCommand RefreshStaffMembersCommand { get; }
        IMvxCommand<StaffMemberItemViewModel> AssignStaffMemberCommand { get; }
    }
}
