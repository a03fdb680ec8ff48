/*
 * Contract for choosing sort and group columns for a ListType. The column collections and the
 * ascending flag are settable, and each select command takes one column.
 * ApplySortingGroupingCommand applies the choice. ShowGrouping, ShowSorting and the caption are
 * read-only.
 */
using MvvmCross.Commands;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface ISortingGroupingViewModel : IMxpViewModel
    {
        ListType ListType { get; set; }
        ListSortingColumns ListSortingColumns { get; set; }
        ListGroupingColumns ListGroupingColumns { get; set; }
        IMvxCommand ApplySortingGroupingCommand { get; set; }
        IMvxCommand<ListSortingColumn> SelectListSortingColumnCommand { get; }
        IMvxCommand<ListGroupingColumn> SelectListGroupingColumnCommand { get; }

        bool SortAscending { get; set; }

        bool ShowGrouping { get; }

        bool ShowSorting { get; }

        string SortingAndGroupingViewCaption { get; }
    }
}
