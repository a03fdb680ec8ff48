/*
 * Describes the labour list of a work order: an observable collection of labour item view models,
 * state rules, error bar members, and commands to add, view and refresh labour. Only the Labour
 * collection has a setter.
 */
using System.Collections.ObjectModel;
using MvvmCross.Commands;
using VelnoVel.Mobile.Core.ViewModels;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface IWorkOrderLabourViewModel : IMxpViewModel, IListViewModelErrorBar
    {
        IMvxCommand AddLabourCommand { get; }

        ObservableCollection<WorkTaskLabourItemViewModel> Labour { get; set; }

        IMvxAsyncCommand RefreshLabourCommand { get; }

        WorkOrderLabourStateRules StateRules { get; }

        IMvxCommand<WorkTaskLabourItemViewModel> ViewLabourCommand { get; }
    }
}
