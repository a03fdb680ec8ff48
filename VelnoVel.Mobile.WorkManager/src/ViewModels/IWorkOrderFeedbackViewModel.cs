/*
 * Describes the work order feedback screen: the WorkOrder, a nested IDetailsViewModel, read-only
 * flags for editing feedback, failure analysis and spares, and commands to save, discard, or view
 * failure analysis or type of work. ContextMenu and DiscardFeedbackCommand have setters here,
 * unlike the equivalent members on the other detail interfaces.
 */
using MvvmCross.Commands;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface IWorkOrderFeedbackViewModel : IMxpViewModel, IMxpViewModelErrorBar
    {
        WorkOrderContextMenu ContextMenu { get; set; }

        IMvxAsyncCommand<bool> DiscardFeedbackCommand { get; set; }

        IMvxAsyncCommand SaveFeedbackCommand { get; set; }

        IMvxCommand ViewFailureAnalysisCommand { get; }

        IMvxCommand ViewTypeOfWorkCommand { get; }

        WorkOrder WorkOrder { get; set; }

        bool CanEditFeedback { get; }

        bool CanDoFailureAnalysis { get; }

        bool CanAddAndEditSparesPhase2 { get; }

        IDetailsViewModel DetailsViewModel { get; set; }
    }
}
