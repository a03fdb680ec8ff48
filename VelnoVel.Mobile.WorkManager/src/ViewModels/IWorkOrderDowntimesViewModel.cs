/*
 * Describes the downtime list of a work order: an observable collection of downtime item view
 * models, the owning WorkOrder, state rules, a context menu and a selected item. Commands add,
 * view, refresh and delete entries.
 */
using System.Collections.ObjectModel;
using MvvmCross.Commands;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface IWorkOrderDowntimesViewModel : IMxpViewModel, IListViewModelErrorBar
    {
        IMvxCommand AddWorkOrderDowntimeCommand { get; }

        ObservableCollection<WorkOrderDowntimeItemViewModel> WorkOrderDowntimes { get; set; }

        IMvxAsyncCommand RefreshWorkOrderDowntimeCommand { get; }

        WorkOrderDowntimesStateRules StateRules { get; }

        IMvxCommand<WorkOrderDowntimeItemViewModel> ViewWorkOrderDowntimeCommand { get; }

        WorkOrderDowntimesContextMenu ContextMenu { get; }

        WorkOrderDowntimeItemViewModel SelectedWorkOrderDowntimeItem { get; }

        /// <summary>
        /// This command takes no parameter, unlike ViewWorkOrderDowntimeCommand, which receives the
        /// item.
        /// </summary>
        IMvxAsyncCommand DeleteWorkOrderDowntimeCommand { get; }

        WorkOrder WorkOrder { get; set; }
    }
}
