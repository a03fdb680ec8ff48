/*
 * Describes a screen that edits one downtime entry, with a context menu, error bar members and
 * async commands to save, delete or discard changes. DiscardChangesCommand takes a bool argument.
 */
using MvvmCross.Commands;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Hints;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface IWorkOrderDowntimeDetailViewModel : IMxpViewModel, IMxpViewModelErrorBar
    {
        DowntimeDetailsContextMenu ContextMenu { get; }

        IMvxAsyncCommand DeleteDowntimeCommand { get; }

        IMvxAsyncCommand<bool> DiscardChangesCommand { get; }

        IMvxAsyncCommand SaveDowntimeCommand { get; }
    }
}
