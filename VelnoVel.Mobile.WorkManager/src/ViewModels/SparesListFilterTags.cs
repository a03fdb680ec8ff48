/*
 * Keeps the filter tags of the spares list with single selection, and finds a tag by matching a
 * WorkTaskSpareFilter value against the tag's numeric Id. Selecting a tag also runs the tag's own
 * select command.
 */
using System.Linq;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
  public class SparesListFilterTags : TagItemSource<FilterTag>
  {
    public SparesListFilterTags ()
    {
      MultiSelect = false;
    }

    public SparesListFilterTags ( System.Collections.Generic.IEnumerable<FilterTag> columns ) : this()
    {
      foreach (var filterTag in columns) {
        Add(filterTag);
      }
    }

    public FilterTag this[WorkTaskSpareFilter filterTag] => FindFilterTag(filterTag);

    public override void SelectTag(FilterTag tag) {
      base.SelectTag(tag);
      // The tag's command runs after the base selection, so it sees the tag already selected.
      tag.SelectCommand.Execute();
    }

    /// <summary>
    /// SingleOrDefault throws if two tags share an id, and returns null when none matches, which
    /// SelectTag then ignores.
    /// </summary>
    public FilterTag FindFilterTag(WorkTaskSpareFilter filterTag) => this.SingleOrDefault(t => t.Id == (int)filterTag);
    public void SelectTag(WorkTaskSpareFilter filterTag) {
      var tag = FindFilterTag(filterTag);

      if(tag != null) {
        SelectTag(tag);
      }
    }
  }
}
