/*
 * Groups work tasks into lists by a caller-chosen key, and appends task view models that all share
 * one state to an existing list.
 */
using System;
using System.Collections.Generic;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public static class TasksViewModelExtensions
    {
        /// <summary>
        /// Tasks keep their input order within each group; for example, tasks A (key 1), B (key 2)
        /// and C (key 1) give {1: [A, C], 2: [B]}. An empty input returns an empty dictionary, and
        /// a null key makes the dictionary throw.
        /// </summary>
        public static Dictionary<T, List<WorkTask>> GroupTasksBy<T>(
            this IEnumerable<WorkTask> tasks,
            Func<WorkTask, T> keySelector)
        {
            var viewModel = new Dictionary<T, List<WorkTask>>();
            foreach (var task in tasks)
            {
                var key = keySelector(task);
                if (viewModel.ContainsKey(key))
                {
                    viewModel[key].Add(task);
                }
                else
                {
                    viewModel.Add(key, new List<WorkTask> { task });
                }
            }
            return viewModel;
        }

        public static void AddTasks(
            this List<TaskItemViewModel> itemViewModels,
            List<WorkTask> tasks,
            WorkTaskState workTaskState)
        {
            // Items are appended after any already present; the list is never cleared, and every
            // new item gets the same state and the same two zero arguments.
            foreach (var t in tasks)
            {
                itemViewModels.Add(
                    new TaskItemViewModel(t, workTaskState, 0, 0));
            }
        }
    }
}
