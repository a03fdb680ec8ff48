/*
 * Contract for editing one spare, with async save and delete commands, a discard command that
 * takes a bool, a context menu model and read-only WorkTaskSpareStateRules.
 */
using MvvmCross.Commands;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Hints;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface ISpareDetailViewModel : IMxpViewModelErrorBar
    {
        SpareDetailsContextMenu ContextMenu { get; }
        IMvxAsyncCommand<bool> DiscardChangesCommand { get; }
        IMvxAsyncCommand SaveSpareCommand { get; }
        IMvxAsyncCommand DeleteSpareCommand { get; }
        WorkTaskSpareStateRules StateRules { get; }
    }
}
