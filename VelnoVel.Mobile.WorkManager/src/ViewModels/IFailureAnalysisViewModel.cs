/*
 * Contract for failure analysis on a settable WorkOrder. It provides an async save command, an
 * async discard command that takes a bool, and a settable context menu.
 */
using MvvmCross.Commands;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface IFailureAnalysisViewModel : IMxpViewModelErrorBar
    {
        FailureAnalysisContextMenu ContextMenu { get; set; }
        IMvxAsyncCommand<bool> DiscardFailureAnalysisCommand { get; }
        IMvxAsyncCommand SaveFailureAnalysisCommand { get; }
        WorkOrder WorkOrder { get; set; }
    }
}
