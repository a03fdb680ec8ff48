/*
 * A single-select collection of filter tags. Tags are looked up by a WorkListFilterTag value whose
 * integer form matches a tag's Id.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoVel.Mobile.WorkManager.Converters;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
	public class WorkListFilterTags : TagItemSource<FilterTag>
	{
		public WorkListFilterTags ()
		{
			MultiSelect = false;
		}

		public WorkListFilterTags (IEnumerable<FilterTag> columns) : this()
		{
			foreach(FilterTag item in columns)
				Add(item);
		}

		/// <summary>
		/// Lookup uses SingleOrDefault, so it gives null when no tag has the Id and throws when two
		/// tags share it.
		/// </summary>
		public FilterTag this [WorkListFilterTag filterTag] => FindFilterTag(filterTag);

		/// <summary>
		/// Runs the tag's SelectCommand after the base selection.
		/// </summary>
		public override void SelectTag(FilterTag tag)
		{
			base.SelectTag(tag);
			tag.SelectCommand.Execute(null);
		}

		public FilterTag? FindFilterTag (WorkListFilterTag filterTag) => this.SingleOrDefault(t => t.Id == (int)filterTag);

		/// <summary>
		/// Selects through the base method only, so the tag's SelectCommand is not run here. An
		/// unknown tag value is ignored.
		/// </summary>
		public void SelectTag (WorkListFilterTag filterTag)
		{
			FilterTag? t = FindFilterTag(filterTag);
			if(t != null)
				base.SelectTag(t);
		}
	}
}
