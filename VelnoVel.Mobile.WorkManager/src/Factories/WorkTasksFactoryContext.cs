using System.Collections.Generic;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.Factories
{
    /// <summary>
    /// A POCO class that contains the arguments for work tasks factory context
    /// </summary>
    public class WorkTasksFactoryContext
    {
        /// <summary>
        /// Create a new instance of work task factory context
        /// </summary>
        /// <param name="workTasks">Work Tasks</param>
        /// <param name="workTaskState">Work Task State</param>
        /// <param name="allWorkTasks">Native collection of work tasks not attached to any observables</param>
        /// <param name="listGroupingColumn">Optional definition of the list grouping column information</param>
        /// <param name="groupingIsExpanded">Optional flag that is passed into the grouping view model to determine if the grouped row is expanded by default</param>
        public WorkTasksFactoryContext(List<WorkTask> workTasks, List<WorkTaskState> workTaskState, List<WorkTask> allWorkTasks,
            ListGroupingColumn listGroupingColumn = null, bool groupingIsExpanded = false)
        {
            // Null collections become empty lists, so consumers can enumerate without null checks.
            WorkTasks = workTasks ?? new List<WorkTask>();
            WorkTaskState = workTaskState ?? new List<WorkTaskState>();
            AllWorkTasks = allWorkTasks ?? new List<WorkTask>();
            // With no grouping supplied, the default is a column named "None", which stands for an
            // ungrouped list. Its display text comes from the resources.
            GroupingColumn = listGroupingColumn ?? new ListGroupingColumn { ColumnName = "None", DisplayName = AppResources.LabelNone };
            // Collapsed is the default when the caller gives no value.
            GroupingIsExpanded = groupingIsExpanded;
        }

        /// <summary>
        /// Gets all work tasks.
        /// </summary>
        /// <value>
        /// All work tasks.
        /// </value>
        public List<WorkTask> AllWorkTasks { get; private set; }

        /// <summary>
        /// Gets the list grouping column information
        /// </summary>
        public ListGroupingColumn GroupingColumn { get; }

        /// <summary>
        /// Gets a flag representing if a grouped tasks list should be expanded by default.
        /// </summary>
        /// <value>
        /// <c>true</c> if [grouping is expanded]; otherwise, <c>false</c>.
        /// </value>
        public bool GroupingIsExpanded { get; }

        /// <summary>
        /// Defines a flag determining if grouping views should be created if the collection to group is null
        /// </summary>
        public bool IgnoreEmptyGroups { get; set; }

        /// <summary>
        /// Collection of work tasks for a given parent
        /// </summary>
        public List<WorkTask> WorkTasks { get; set; }

        /// <summary>
        /// Additional attributes that will be applied to each work task
        /// </summary>
        public List<WorkTaskState> WorkTaskState { get; set; }
    }
}
