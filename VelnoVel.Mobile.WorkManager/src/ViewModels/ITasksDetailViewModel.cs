/*
 * Contract for editing a list of WorkTask items, where WorkTask is the current one. Settable
 * StepNext and StepPrevious commands sit beside read-only EnableStepNext and EnableStepPrevious
 * flags. HasChanges sits alongside an async save command and a discard command that takes a bool.
 * ResolveWorkTaskTitle returns a title string.
 */
using System.Collections.Generic;
using MvvmCross.Commands;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface ITasksDetailViewModel : IMxpViewModel, IMxpViewModelErrorBar
    {
        bool CanAddAndEditSparesPhase2 { get; }
        TaskDetailsContextMenu ContextMenu { get; }
        IMvxAsyncCommand<bool> DiscardTaskDetailsCommand { get; }
        bool EnableStepNext { get; }
        bool EnableStepPrevious { get; }
        bool HasChanges { get; }
        IMvxAsyncCommand SaveTaskDetailsCommand { get; }
        IMvxCommand ShowSparesCommand { get; }
        IMvxCommand StepNextCommand { get; set; }
        IMvxCommand StepPreviousCommand { get; set; }
        List<WorkTask> Tasks { get; }
        IMvxCommand ViewAssetDetailsCommand { get; }
        IMvxCommand ViewComponentDetailsCommand { get; }
        WorkTask WorkTask { get; set; }

        string ResolveWorkTaskTitle();
    }
}
