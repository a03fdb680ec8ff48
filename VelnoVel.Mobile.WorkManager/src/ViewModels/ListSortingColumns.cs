/*
 * Sorting-column collection built the same way: MultiSelect is switched off first, then any
 * supplied columns are added in the order given.
 */
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class ListSortingColumns : TagItemSource<ListSortingColumn>
    {
        public ListSortingColumns()
        {
            MultiSelect = false;
        }

        public ListSortingColumns(System.Collections.Generic.IEnumerable<ListSortingColumn> columns)
            : this()
        {
            foreach (ListSortingColumn c in columns)
            {
                Add(c);
            }
        }
    }
}
