/*
 * Defines what the work order list screen binds to: an observable collection of
 * WorkOrderItemViewModel, the selected item, filter tags and list settings. Commands cover
 * refresh, forced and cancelled sync, feedback, spares, creation, change log and undoing offline
 * changes. Alongside IListViewModelErrorBar it takes on the IMxpViewModelSelection and
 * IMxpViewModelVisibility contracts. RefreshIsBusy and TryLaunchCreateWorkOrderShortcut are the
 * only methods declared here; every other member is a property.
 */
using System.Collections.ObjectModel;
using MvvmCross.Commands;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface IWorkOrderCollectionViewModel : IMxpViewModel, IListViewModelErrorBar, IMxpViewModelSelection, IMxpViewModelVisibility
    {
        WorkOrderContextMenu ContextMenu { get; }

        bool CountsVisible { get; set; }

        IMvxCommand FilterWorkOrdersCommand { get; set; }

        IMvxAsyncCommand CancelSyncCommand { get; set; }

        IMvxAsyncCommand ForceSyncCommand { get; set; }

        IMvxAsyncCommand GiveWorkOrderFeedbackCommand { get; set; }

        IMvxCommand HideContextMenuCommand { get; set; }

        /// <summary>
        /// IsBusy and IsSyncing have no setters in this interface, unlike IsRefreshing and
        /// UserRefresh, so code holding only the interface can read them but not change them.
        /// </summary>
        bool IsBusy { get; }

        bool IsSyncing { get; }

        bool IsRefreshing { get; set; }

        bool IsLaunchCreateWorkOrderShortcut { get; set; }

        bool UserRefresh { get; set; }

        WorkOrdersListSettings ListSettings { get; }

        WorkListFilterTags FilterTags { get; }

        IMvxCommand<FilterTag> SelectFilterTagCommand { get; set; }

        IMvxAsyncCommand RefreshWorkOrdersCommand { get; set; }

        WorkOrderItemViewModel SelectedWorkOrder { get; }

        IMvxCommand<WorkOrderItemViewModel> SelectWorkOrderCommand { get; set; }

        IMvxAsyncCommand ShowSparesCommand { get; set; }

        /// <summary>
        /// Unlike SelectWorkOrderCommand and ViewWorkOrderDetailsCommand, this command takes the
        /// WorkOrder model rather than its item view model.
        /// </summary>
        IMvxCommand<WorkOrder> ShowWorkOrderListActionsCommand { get; set; }

        IMvxCommand<WorkOrderItemViewModel> ViewWorkOrderDetailsCommand { get; set; }

        IMvxAsyncCommand ProcessUndoOfflineChangesCommand { get; set; }

        ObservableCollection<WorkOrderItemViewModel> WorkOrders { get; set; }

        void RefreshIsBusy();

        void TryLaunchCreateWorkOrderShortcut();

        IMvxCommand ShowWorkOrderCreateCommand { get; set; }

        IMvxCommand ShowGroupingAndSortingSettingsViewCommand { get; set; }

        IMvxAsyncCommand ShowChangeLogCommand { get; set; }
    }
}
