/*
 * Contract for editing one WorkTaskLabour model. It has a read-only CanEditLabour flag, a staff
 * member lookup command, and async save and discard commands, with discard taking a bool.
 */
using MvvmCross.Commands;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface ILabourDetailViewModel : IMxpViewModel, IMxpViewModelErrorBar
    {
        bool CanEditLabour { get; }
        LabourDetailsContextMenu ContextMenu { get; }
        IMvxAsyncCommand<bool> DiscardChangesCommand { get; }
        IMvxCommand LookupStaffMemberCommand { get; }
        WorkTaskLabour Model { get; }
        IMvxAsyncCommand SaveLabourCommand { get; }
    }
}
