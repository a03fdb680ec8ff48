/*
 * Keeps a single-select list of filter tags keyed by TasksFilter values; a tag is found when its
 * Id equals the enum's integer value, and selecting it runs the base selection and then the tag's
 * own SelectCommand.
 */
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Linq;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class TaskListFilterTags : TagItemSource<FilterTag>
    {
        public TaskListFilterTags()
            : base()
        {
            this.MultiSelect = false;
        }

        public TaskListFilterTags(IEnumerable<FilterTag> columns)
            : this()
        {
            foreach (var c in columns)
                this.Add(c);
        }

        public FilterTag this[TasksFilter filterTag]
        {
            get
            {
                return FindFilterTag(filterTag);
            }
        }

        public override void SelectTag(FilterTag tag)
        {
            base.SelectTag(tag);
            // Runs only after the base selection, with a null parameter.
            tag.SelectCommand.Execute(null);
        }

        public FilterTag FindFilterTag(TasksFilter filterTag)
        {
            // Returns null when no tag matches; throws if two tags share an Id.
            return this.SingleOrDefault(t => t.Id == (int)filterTag);
        }

        public void SelectTag(TasksFilter filterTag)
        {
            var tag = FindFilterTag(filterTag);
            // A filter with no matching tag is ignored.
            if (tag != null)
                SelectTag(tag);
        }
    }
}
