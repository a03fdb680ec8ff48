/*
 * Single-select collection of grouping columns: the sequence constructor chains to the default
 * one, so MultiSelect is already off before the given columns are added in their order.
 */
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class ListGroupingColumns : TagItemSource<ListGroupingColumn>
    {
        public ListGroupingColumns()
        {
            MultiSelect = false;
        }

        public ListGroupingColumns(System.Collections.Generic.IEnumerable<ListGroupingColumn> columns)
            : this()
        {
            foreach (ListGroupingColumn c in columns)
            {
                Add(c);
            }
        }
    }
}
