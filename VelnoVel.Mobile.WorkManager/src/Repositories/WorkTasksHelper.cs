/*
 * Orders a flat list of work tasks for display: an asset-level task comes first, then each main
 * task followed by the subtasks and follow-ups that share its AssetTaskId, then any subtasks left
 * unmatched. Main tasks are sorted by one of two key chains, chosen from the sorting column.
 * Children inside a group are sorted by follow-up and subtask sequence numbers. The caller's list
 * is rewritten in place with the result, and the same sequence is also returned as a new list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public class WorkTasksHelper: IWorkTasksHelper
    {
        public List<WorkTask> SortTasksByMainTaskGroups(List<WorkTask> tasks, ListSortingColumn listSortingColumn = null)
        {
            var sortedList = new List<WorkTask>();
            // Null or empty input returns an empty list and leaves the argument untouched.
            if (tasks == null || tasks.Count <= 0)
            {
                return sortedList;
            }

            // group asset level task seperately
            var assetLevelTask =
                tasks.FirstOrDefault(x => x.AssetTaskId == 0);
            // Only the first task with AssetTaskId 0 is pulled out. Removing it from tasks keeps
            // it out of every later grouping, and any further tasks with id zero are sorted like
            // the rest.
            if (assetLevelTask != null)
            {
                tasks.Remove(assetLevelTask);
            }

            // group main tasks seperately
            var mainTasks =
                tasks.Where(x => x.SubTaskId == null && x.FollowUpTaskId == null).ToList();

            // create a clone array for grouping when eventually do ordering
            var arrTasks = new WorkTask[tasks.Count];
            tasks.CopyTo(arrTasks, 0);
            // This ordering fixes the order of children inside each group. For example, with the
            // same AssetTaskId, follow-up sequence 1 comes before 2, and Id is the final
            // tiebreaker.
            var tasksOrderedById =
                arrTasks
                .OrderBy(entry => entry.AssetTaskId)
                .ThenBy(entry => entry.FollowUpTaskSequenceNumber)
                .ThenBy(entry => entry.SubTaskSequenceNumber)
                .ThenBy(entry => entry.Id);

            // group tasks per main task
            var tasksGroupedByMainTask =
                new Dictionary<long, List<WorkTask>>();
            var previousTaskId = -1L;
            var mainTaskList =
                tasksOrderedById.Where(task => task.SubTaskId == null && task.FollowUpTaskId == null).ToList();
            var subtasksAndFollowUpList =
                tasksOrderedById.Where(task => task.SubTaskId != null || task.FollowUpTaskId != null).ToList();
            foreach (var mainTask in mainTaskList)
            {
                // Adjacent main tasks with the same Id are skipped, so Dictionary.Add is not
                // handed that key a second time.
                if (mainTask.Id == previousTaskId)
                {
                    continue;
                }

                previousTaskId = mainTask.Id.Value;
                // Children attach by matching AssetTaskId, not by SubTaskId or FollowUpTaskId, so
                // every main task sharing an AssetTaskId gets the same group.
                var addedTaskGroup = subtasksAndFollowUpList
                    .Where(t => t.AssetTaskId == mainTask.AssetTaskId)
                    .ToList();
                tasksGroupedByMainTask.Add(previousTaskId, addedTaskGroup);
            }

            // sort main tasks by sequencenumbers
            var arrMainTasks = new WorkTask[mainTasks.Count];
            mainTasks.CopyTo(arrMainTasks, 0);
            IOrderedEnumerable<WorkTask> arrOrderedTasks;
            // Sorting by AssetTaskSequenceNumber moves that key to the front. Any other column, or
            // none, sorts by asset and component paths first.
            if (listSortingColumn != null &&
                listSortingColumn.ColumnName == "AssetTaskSequenceNumber")
            {
                arrOrderedTasks =
                    arrMainTasks
                    .OrderBy(entry => entry.AssetTaskSequenceNumber)
                    .ThenBy(entry => entry.AssetSeqNumPath)
                    .ThenBy(entry => entry.ComponentSeqNumPath)
                    .ThenBy(entry => entry.ComponentPath)
                    .ThenBy(entry => entry.AssetTaskCode)
                    .ThenBy(entry => entry.Id);
            }
            else
            {
                arrOrderedTasks =
                    arrMainTasks
                    .OrderBy(entry => entry.AssetSeqNumPath)
                    .ThenBy(entry => entry.ComponentSeqNumPath)
                    .ThenBy(entry => entry.ComponentPath)
                    .ThenBy(entry => entry.AssetTaskSequenceNumber)
                    .ThenBy(entry => entry.AssetTaskCode)
                    .ThenBy(entry => entry.Id);
            }

            sortedList = new List<WorkTask>();
            // the sorted asset level task should always in the first of the sorted list
            if (assetLevelTask != null)
            {
                sortedList.Add(assetLevelTask);
            }

            // continue with other task
            foreach (var task in arrOrderedTasks)
            {
                sortedList.Add(task);
                // The lookup by Id succeeds because every main task in arrOrderedTasks was given a
                // key in the grouping loop above.
                foreach (var subTask in tasksGroupedByMainTask[task.Id.Value])
                {
                    sortedList.Add(subTask);
                }
            }

            // Subtasks and follow-ups with no matching main task keep their order at the end.
            sortedList.AddRange(subtasksAndFollowUpList
                .Where(t => mainTaskList.All(m => m.AssetTaskId != t.AssetTaskId)));

            // Clearing and refilling tasks lets the caller see the sorted order, with the
            // asset-level task restored at the front.
            tasks.Clear();
            tasks.AddRange(sortedList);
            // Return the sorted list
            return sortedList;
        }
    }
}
