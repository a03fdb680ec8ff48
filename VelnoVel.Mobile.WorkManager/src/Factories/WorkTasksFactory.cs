/*
 * Flattens a context's work tasks into an ordered list of row view models, walking each main task
 * in turn. Under asset grouping, each asset code gets one heading carrying total and done counts.
 * A main task's own row, followed by titled sub-task and follow-up sections, appears when grouping
 * is "None", its asset code is null, or groups are expanded. Stored WorkTaskState entries are
 * looked up by key so rows keep their state.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Factories
{
    public class WorkTasksFactory : IItemViewModelFactory<WorkTasksFactoryContext, ObservableCollection<TaskItemViewModel>>
    {
        public ObservableCollection<TaskItemViewModel> Create(WorkTasksFactoryContext context)
        {
            var taskAssetCode = default(string);
            // Holds the previous main task's asset code under asset grouping. Its starting text
            // only needs to differ from real codes so that the first asset is not skipped.
            var temp = "someimpossiblestring0987654321";
            var res = new List<TaskItemViewModel>();
            foreach (var workTask in context.WorkTasks)
            {
                if (workTask.IsMainTask)
                {
                    var mainTaskAdded = new List<TaskItemViewModel>();
                    taskAssetCode = workTask.TaskAssetCode;
                    // Looked up by asset code. A missing state is replaced by a new visible,
                    // collapsed one that is not added to the context list.
                    var state =
                        context.WorkTaskState.FirstOrDefault(x => x.GroupKey == taskAssetCode) ??
                        new WorkTaskState(taskAssetCode) {IsVisible = true, IsExpanded = false};

                    if (context.GroupingColumn.ColumnName == "Asset")
                    {
                        if (taskAssetCode != null && taskAssetCode != temp)
                        {

                            // Prevents a second heading when a code comes back after a different
                            // one. For example, codes A, B, A yield headings A and B only.
                            var existingDocumentGroup = res.Exists(x => x != null && (x.TaskAsset?.TaskAssetCode != null && x.TaskAsset.TaskAssetCode == taskAssetCode));
                            if (!existingDocumentGroup)
                            {
                                // Counts come from AllWorkTasks, not WorkTasks. For example, 3
                                // main tasks for the asset with 2 passing DoneTask give total 3
                                // and done 2.
                                var total = context.AllWorkTasks.Count(x => x.IsMainTask && x.TaskAssetCode == taskAssetCode);
                                var done = context.AllWorkTasks.Count(x => x.IsMainTask && x.TaskAssetCode == taskAssetCode && DoneTask(x, context.AllWorkTasks));

                                var groupHeading = new TaskItemViewModel(new TaskAsset { TaskAssetCode = taskAssetCode, TaskAssetDescription = workTask.TaskAssetDescription }, state, total, done);
                                res.Add(groupHeading);
                            }
                        }

                        temp = taskAssetCode;
                    }

                    // When none of these conditions hold, the main task gets no rows of its own.
                    // Under asset grouping only its heading shows, and under any other column name
                    // nothing shows.
                    if (context.GroupingColumn.ColumnName == "None" || taskAssetCode == null || context.GroupingIsExpanded)
                    {

                        // IsExpanded is forced to false on this state. When the state came from
                        // the context list, that shared object is changed too.
                        var mainTaskState = context.WorkTaskState.FirstOrDefault(x => x.GroupKey == workTask.GroupKey) ?? new WorkTaskState(workTask.GroupKey);
                        mainTaskState.IsExpanded = false;
                        var workTaskItem = new TaskItemViewModel(workTask, mainTaskState, 0, 0);
                        mainTaskAdded.Add(workTaskItem);

                        var subTasks = FindChildTasks(workTask, t => t.SubTaskId.HasValue, context.WorkTasks, context.WorkTaskState);
                        if (subTasks.Count > 0)
                        {
                            var subTaskState = new WorkTaskState(workTask.GroupKey) { GroupTitle = Resources.AppResources.LabelSubTasksGroup, IsVisible = false };
                            var subTaskHeading = new TaskItemViewModel(workTask, subTaskState, 0, 0);
                            mainTaskAdded.Add(subTaskHeading);
                            mainTaskAdded.AddRange(subTasks);
                        }

                        var followUpTasks = FindChildTasks(workTask, t => t.FollowUpTaskId.HasValue, context.WorkTasks, context.WorkTaskState);
                        if (followUpTasks.Count > 0)
                        {
                            var followupTaskState = new WorkTaskState(workTask.GroupKey) { GroupTitle = Resources.AppResources.LabelFollowUpTasksGroup, IsVisible = false };
                            var followupTaskHeading = new TaskItemViewModel(workTask, followupTaskState, 0, 0);
                            mainTaskAdded.Add(followupTaskHeading);
                            mainTaskAdded.AddRange(followUpTasks);
                        }

                        // Marks the final sub-task or follow-up row. Nothing is marked when the
                        // main task has no children.
                        var lastitem = mainTaskAdded.LastOrDefault(x => x.WorkTask.IsSubTask || x.WorkTask.IsFollowUpTask);
                        if (lastitem != null)
                        {
                            lastitem.WorkTaskState.IsLastItem = true;
                        }

                        res.AddRange(mainTaskAdded);
                    }
                }
            }

            return new ObservableCollection<TaskItemViewModel>(res);
        }

        /// <summary>
        /// A main task is done when it is complete, all its sub-tasks are complete, and, if its
        /// inspection failed, no active follow-up is still open. For example, a complete main task
        /// with one open sub-task gives false.
        /// </summary>
        private bool DoneTask(WorkTask mainTask, List<WorkTask> allWorkTasks)
        {
            var completed = false;
            // Unlike FindChildTasks, this matches children on AssetTaskId alone.
            var followUpTasks = allWorkTasks.Where(x => x.IsFollowUpTask && x.AssetTaskId == mainTask.AssetTaskId).ToList();
            var subTasks = allWorkTasks.Where(x => x.IsSubTask && x.AssetTaskId == mainTask.AssetTaskId).ToList();
            // A null IsComplete counts as incomplete, and a null InspectionPassed acts as a pass,
            // so follow-ups are then ignored.
            if (mainTask.IsComplete == true && !(mainTask.InspectionPassed == false && followUpTasks.Any(x => x.IsComplete != true && x.ComputeTaskIsActive(allWorkTasks))) && !subTasks.Any(x => x.IsComplete != true))
            {
                completed = true;
            }

            return completed;
        }

        /// <summary>
        /// Children must share the main task's UserProfileConnectionId, ParentId and AssetTaskId.
        /// Each child without stored state gets a new hidden one.
        /// </summary>
        private List<TaskItemViewModel> FindChildTasks(WorkTask mainTask, System.Func<WorkTask, bool> additionalCriteria, List<WorkTask> workTasks, List<WorkTaskState> workTaskState)
        {
            return (from childTask in workTasks.Where(x => x.UserProfileConnectionId == mainTask.UserProfileConnectionId && x.ParentId == mainTask.ParentId && x.AssetTaskId == mainTask.AssetTaskId && additionalCriteria(x)).ToList() select new {childTask, state = workTaskState.FirstOrDefault(x => x.GroupKey == childTask.GroupKey) ?? new WorkTaskState(childTask.GroupKey) {IsVisible = false}} into @t select new TaskItemViewModel(@t.childTask, @t.state, 0, 0)).ToList() ?? new List<TaskItemViewModel>();
        }
    }
}
