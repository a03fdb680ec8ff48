/*
 * Declares ordering of work tasks by main task groups, with an optional sorting column that
 * defaults to null.
 */
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface IWorkTasksHelper
    {
        List<WorkTask> SortTasksByMainTaskGroups(List<WorkTask> tasks, ListSortingColumn listSortingColumn = null);
    }
}
