/*
 * Defines what a task list screen binds to: an observable collection of task item view models and
 * filter tags, with a filter command that takes a FilterTag. Commands refresh, select and view
 * tasks, and complete them by selection, by group or all at once. Most command properties have
 * setters, so they can be replaced after construction. SelectFilterTagCommand and CanCompleteAll
 * have no setter.
 */
using System.Collections.ObjectModel;
using MvvmCross.Commands;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface ITasksViewModel : IMxpViewModel, IListViewModelErrorBar
    {
        bool CanCompleteAll { get; }

        IMvxCommand HideContextMenuCommand { get; set; }
        IMvxAsyncCommand RefreshTasksCommand { get; set; }

        ObservableCollection<TaskItemViewModel> Tasks { get; set; }

        IMvxCommand<FilterTag> SelectFilterTagCommand { get; }

        TaskListFilterTags FilterTags { get; set; }

        IMvxCommand CompleteAllCommand { get; set; }

        IMvxCommand CompleteSelectedTasksCommand { get; set; }

        IMvxCommand<TaskItemViewModel> CompleteGroupTasksCommand { get; set; }

        IMvxCommand ViewErrorsCommand { get; set; }

        IMvxCommand FilterTasksCommand { get; set; }

        IMvxCommand ShowGroupingsViewCommand { get; set; }

        IMvxCommand SelectAllCommand { get; set; }

        /// <summary>
        /// Both item commands are async and receive the TaskItemViewModel the user acted on.
        /// </summary>
        IMvxAsyncCommand<TaskItemViewModel> SelectWorkTaskCommand { get; set; }

        IMvxAsyncCommand<TaskItemViewModel> ViewTaskCommand { get; set; }
    }
}
