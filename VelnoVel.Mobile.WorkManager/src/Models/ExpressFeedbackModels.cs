/*
 * Tag contracts for selection lists: ITag has a display name, a selection flag and a read-only id,
 * IFilterTag adds a settable count, and ITagItemSource enumerates tags and selects them by tag, by
 * index or by an array of indexes, with MultiSelect as a settable switch.
 */
using VelnoVel.Mobile.WorkManager.ViewModels;
using System.Collections.Generic;

namespace VelnoVel.Mobile.WorkManager.Models
{
    public interface ITag
    {
        string DisplayName { get; set; }
        bool IsSelected { get; set; }
        int Id { get; }
    }

    public interface IFilterTag : ITag
    {
        int Count { get; set; }
    }

    public interface ITagItemSource<T> : IEnumerable<T> where T : class, ITag
    {
        bool MultiSelect { get; set; }
        void SelectTag(T tag);
        void SelectTagByIndex(int index);
        void SelectTagsByIndex(int[] indexes);
    }
}
