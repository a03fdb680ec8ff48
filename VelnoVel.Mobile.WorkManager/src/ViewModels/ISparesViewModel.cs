/*
 * Contract for a filterable, selectable spares list of SpareItemViewModel items held in an
 * ObservableCollection. Several of its commands are settable, so an implementer can assign them
 * after construction. Batch commands approve or issue either the selected spares or all of them,
 * alongside the settable CanApproveAll and CanIssueAll flags. ExitBatchOperationMode leaves batch
 * mode.
 */
using System.Collections.ObjectModel;
using MvvmCross.Commands;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface ISparesViewModel : IMxpViewModel, IListViewModelErrorBar, IMxpViewModelSelection
    {
        /// <summary>
        /// Takes an int argument, unlike the other add-style members, which take none.
        /// </summary>
        IMvxCommand<int> AddSpareCommand { get; }

        IMvxCommand ApproveAllSparesCommand { get; }

        IMvxCommand ApproveSparesCommand { get; }

        IMvxCommand<FilterTag> SelectFilterTagCommand { get; }


        bool CanApproveAll { get; set; }

        bool CanDoFeedback { get; set; }

        bool CanIssueAll { get; set; }

        TaskSparesContextMenu ContextMenu { get; }

        IMvxCommand FilterSparesCommand { get; set; }

        IMvxCommand IssueAllSparesCommand { get; }

        IMvxCommand IssueSparesCommand { get; }

        WorkOrderSparesListSettings ListSettings { get; set; }

        IMvxAsyncCommand RefreshSparesCommand { get; set; }

        ObservableCollection<SpareItemViewModel> Spares { get; set; }


        IMvxCommand DeselectAllCommand { get; set; }

        IMvxCommand<SpareItemViewModel> SelectSpareCommand { get; set; }

        IMvxCommand<SpareItemViewModel> ViewSpareCommand { get; set; }

        IMvxCommand SelectAllCommand { get; set; }

        SparesListFilterTags FilterTags { get; set; }

        /// <summary>
        /// Nullable, so the list can exist without a work task id.
        /// </summary>
        int? WorkTaskId { get; }

        void ExitBatchOperationMode();
    }
}
