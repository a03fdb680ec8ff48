/*
 * Presents either a work task or a task asset, with its state, as one bindable row in a task list.
 * Optional group counts feed computed progress properties. Each count setter re-raises
 * notifications for those computed values so bound views refresh. Three commands, created in both
 * constructors, handle user actions: completing publishes a group event or flips the task's
 * completion flag, expanding publishes an event carrying this row, and the error command navigates
 * to the task's errors.
 */
using System;

using MvvmCross.Commands;
using MvvmCross.Localization;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Models;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class TaskItemViewModel : BindableObject, ISelectable
    {
        private IMvxCommand _completeCommand;

        // used for task groups
        private int _completedNumberOfTasksInGroup;

        private bool _isSelected;
        private IMvxCommand _showErrorsCommand;
        private TaskAsset _taskAsset;
        private bool _taskIsActive;
        private IMvxCommand _toggleSubAndFollowUpTasksCommand;

        // used for task groups
        private int _totalNumberOfTasksInGroup;

        private WorkTask _workTask;
        private WorkTaskState _workTaskState;

        /// <summary>
        /// Builds a row for a single work task. The group counts default to 0, which leaves
        /// GroupProgressFraction at 0 and GroupAllCompleted false.
        /// </summary>
        public TaskItemViewModel(WorkTask workTask, WorkTaskState workTaskState, int totalNumberOfTasksInGroup = 0, int completedNumberOfTasksInGroup = 0)
        {
            Check.ArgumentNotNull(workTask, "workTask");
            Check.ArgumentNotNull(workTaskState, "workTaskState");
            WorkTask = workTask;
            WorkTaskState = workTaskState;

            ToggleSubAndFollowUpTasksCommand = new MvxCommand(ToggleSubAndFollowUpTasks);
            CompleteCommand = new MvxCommand(CompleteTask);
            ShowErrorsCommand = new MvxCommand(ShowErrors);

            TaskIsActive = true;

            TotalNumberOfTasksInGroup = totalNumberOfTasksInGroup;
            CompletedNumberOfTasksInGroup = completedNumberOfTasksInGroup;
        }

        /// <summary>
        /// Builds a row backed by a task asset. Setting TaskAsset here is what makes CompleteTask
        /// publish the group completion event instead of toggling a work task's flag.
        /// </summary>
        public TaskItemViewModel(TaskAsset taskAsset, WorkTaskState workTaskState, int totalNumberOfTasksInGroup = 0, int completedNumberOfTasksInGroup = 0)
        {
            Check.ArgumentNotNull(taskAsset, "taskAsset");
            Check.ArgumentNotNull(workTaskState, "workTaskState");
            TaskAsset = taskAsset;
            WorkTaskState = workTaskState;

            ToggleSubAndFollowUpTasksCommand = new MvxCommand(ToggleSubAndFollowUpTasks);
            CompleteCommand = new MvxCommand(CompleteTask);
            ShowErrorsCommand = new MvxCommand(ShowErrors);

            TaskIsActive = true;

            TotalNumberOfTasksInGroup = totalNumberOfTasksInGroup;
            CompletedNumberOfTasksInGroup = completedNumberOfTasksInGroup;
        }

        /// <summary>
        /// Id property to make ISelectable happy
        /// </summary>
        /// <value>The identifier.</value>
        public long Id => WorkTask.Id.Value;

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        /// <summary>
        /// Localized text is exposed as properties so the view can bind to it directly.
        /// </summary>
        public string ButtonCompleteGroupString => AppResources.ButtonCompleteGroup;

        public IMvxCommand CompleteCommand
        {
            get => _completeCommand;
            set => SetProperty(ref _completeCommand, value);
        }

        public int CompletedNumberOfTasksInGroup
        {
            get => _completedNumberOfTasksInGroup;
            // The computed progress values are read from this count, so they are notified right
            // after it changes; without this, bound progress bars and labels would keep stale
            // values.
            set
            {
                SetProperty(ref _completedNumberOfTasksInGroup, value);
                OnPropertyChanged(nameof(GroupProgressFraction), false);
                OnPropertyChanged(nameof(GroupProgressCountLabel), false);
                OnPropertyChanged(nameof(GroupAllCompleted), false);
            }
        }

        /// <summary>
        /// All done only when every task in a non-empty group is completed, e.g. 10 of 11 is not
        /// complete.
        /// </summary>
        public bool GroupAllCompleted => TotalNumberOfTasksInGroup > 0 && CompletedNumberOfTasksInGroup == TotalNumberOfTasksInGroup;

        /// <summary>
        /// For example, 3 completed of 4 gives "3/4", and an ungrouped row with both counts at 0
        /// shows "0/0".
        /// </summary>
        public string GroupProgressCountLabel => CompletedNumberOfTasksInGroup + "/" + TotalNumberOfTasksInGroup;

        public float GroupProgressFraction
        {
            get
            {
                // A total of 0 returns 0 instead of dividing, since float 0/0 would give NaN. The
                // float cast avoids integer division, so 3 of 4 gives 0.75 rather than 0.
                if (TotalNumberOfTasksInGroup > 0)
                    return CompletedNumberOfTasksInGroup / (float) TotalNumberOfTasksInGroup;
                return 0;
            }
        }

        /// <summary>
        /// The cast truncates rather than rounds: 2 of 3 gives 66.67, which becomes 66.
        /// </summary>
        public int GroupProgressPercentage => (int) (GroupProgressFraction * 100);

        public string LabelCompletedCapsString => AppResources.LabelCompletedCaps;

        public IMvxCommand ShowErrorsCommand
        {
            get => _showErrorsCommand;
            set => SetProperty(ref _showErrorsCommand, value);
        }

        public TaskAsset TaskAsset
        {
            get => _taskAsset;
            set => SetProperty(ref _taskAsset, value);
        }

        public bool TaskIsActive
        {
            get => _taskIsActive;
            set => SetProperty(ref _taskIsActive, value);
        }

        public IMvxCommand ToggleSubAndFollowUpTasksCommand
        {
            get => _toggleSubAndFollowUpTasksCommand;
            set => SetProperty(ref _toggleSubAndFollowUpTasksCommand, value);
        }

        public int TotalNumberOfTasksInGroup
        {
            get => _totalNumberOfTasksInGroup;
            // This raises the same notifications as the completed count, because every computed
            // progress value depends on both counts.
            set
            {
                SetProperty(ref _totalNumberOfTasksInGroup, value);
                OnPropertyChanged(nameof(GroupProgressFraction), false);
                OnPropertyChanged(nameof(GroupProgressCountLabel), false);
                OnPropertyChanged(nameof(GroupAllCompleted), false);
            }
        }

        public WorkTask WorkTask
        {
            get => _workTask;
            set => SetProperty(ref _workTask, value);
        }

        public WorkTaskState WorkTaskState
        {
            get => _workTaskState;
            set => SetProperty(ref _workTaskState, value);
        }

        private void CompleteTask()
        {
            // A row with a task asset stands for a group, so completion is handed to messenger
            // subscribers as a CompleteGroupWorkTaskEvent carrying this row. Otherwise the
            // nullable flag is toggled: !null stays null and ?? turns it into true, true becomes
            // false, and false becomes true.
            if (TaskAsset != null)
                Core.Mxp.Messenger.Publish(new CompleteGroupWorkTaskEvent(this, new CompleteGroupWorkTaskEventArgs(this)));
            else
                WorkTask.IsComplete = !WorkTask.IsComplete ?? true;
        }

        private void ShowErrors()
        {
            // Passes the wrapped work task to the app's navigation service to open its error view.
            Core.Mxp.App.NavigationService().ShowTaskErrors(WorkTask);
        }

        private void ToggleSubAndFollowUpTasks()
        {
            // This row does not expand itself. The event carries it as both sender and argument,
            // and whichever subscriber handles ExpandWorkTaskEvent does the expanding.
            Core.Mxp.Messenger.Publish(new ExpandWorkTaskEvent(this, new ExpandWorkTaskEventArgs(this)));
        }
    }
}
