/*
 * Backs a screen where the user picks one sort column, one grouping column and a sort direction
 * for a list type. ListType comes from navigation parameters or restored state, defaulting to
 * WorkOrders. It must be set before StartAsync because both loads key their stored settings on it
 * and on the active user profile connection id. Loading puts the saved column first and selected,
 * followed by the remaining available columns unselected. Applying saves the sort choice, then the
 * grouping choice, and publishes the selection through the messenger.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;
using MvvmCross.Commands;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class SortingGroupingViewModel : 
        MxpViewModel, 
        ISortingGroupingViewModel
    {
        /// <summary>
        /// Null until CurrentUserProfileConnectionId is first read, then holds that id for the life
        /// of this instance.
        /// </summary>
        private int? _currentUserProfileConnectionId;
        private ListGroupingColumns _listGroupingColumns;
        private ListSortingColumns _listSortingColumns;
        private readonly IOfflineStore _offlineStore;
        private bool _sortAscending;

        public SortingGroupingViewModel(IOfflineStore offlineStore)
        {
            _offlineStore = offlineStore;

            ApplySortingGroupingCommand = new MvxCommand(ApplySortingGrouping);
            SelectListSortingColumnCommand = new MvxCommand<ListSortingColumn>(SelectListSortingColumn);
            SelectListGroupingColumnCommand = new MvxCommand<ListGroupingColumn>(SelectListGroupingColumn);

            // Ascending is the starting direction; LoadSortingColumnsListAsync may overwrite it
            // from a saved sort order.
            SortAscending = true;
        }

        public override void Initialise(IMxpBundle parameters)
        {
            base.Initialise(parameters);
            // Falls back to WorkOrders when the parameter is missing, which selects the work-order
            // sort columns and hides grouping.
            ListType = parameters.Read<ListType>("ListType", ListType.WorkOrders);
        }

        public override void LoadState(IMxpBundle state)
        {
            base.LoadState(state);
            ListType = state.Read<ListType>("ListType", ListType.WorkOrders);
        }

        public override void SaveState(IMxpBundle state)
        {
            base.SaveState(state);
            // Writing the same key that LoadState reads keeps the list type across a state
            // restore, so StartAsync reloads the matching settings.
            state.Write("ListType", ListType);
        }

        public override async Task StartAsync()
        {
            await base.StartAsync();

            // data load tasks
            await LoadSortingColumnsListAsync();
            // Sorting loads before grouping; the Notification each load returns is not checked
            // here.
            await LoadGroupingColumnsListAsync();
        }

        public IMvxCommand ApplySortingGroupingCommand { get; set; }

        public ListGroupingColumns ListGroupingColumns
        {
            // Created lazily so the load methods can Add to it without a null check.
            get { return _listGroupingColumns ?? (_listGroupingColumns = new ListGroupingColumns()); }
            set { SetProperty(ref _listGroupingColumns, value); }
        }

        public ListSortingColumns ListSortingColumns
        {
            get { return _listSortingColumns ?? (_listSortingColumns = new ListSortingColumns()); }
            set { SetProperty(ref _listSortingColumns, value); }
        }

        public ListType ListType { get; set; }
        public IMvxCommand<ListGroupingColumn> SelectListGroupingColumnCommand { get; }
        public IMvxCommand<ListSortingColumn> SelectListSortingColumnCommand { get; }
        /// <summary>
        /// Grouping is offered only for Tasks, sorting for WorkOrders and Tasks, and the descending
        /// toggle for every type except Tasks.
        /// </summary>
        public bool ShowGrouping
        {
            get { return ListType == ListType.Tasks; }
        }
        public bool ShowSorting
        {
            get { return ListType == ListType.WorkOrders || ListType == ListType.Tasks; }
        }
        public bool ShowDescendingButton
        {
            get
            {
                return ListType != ListType.Tasks;
            }
        }
        public bool SortAscending
        {
            get { return _sortAscending; }
            set { SetProperty(ref _sortAscending, value); }
        }
        public string SortingAndGroupingViewCaption
        {
            get { return AppResources.SortingAndGroupingTitle; }
        }

        // cached after the first fetch
        private int CurrentUserProfileConnectionId
        {
            get
            {
                if (_currentUserProfileConnectionId == null)
                {
                    // Id.Value throws InvalidOperationException when the active connection has no
                    // id; after the first read, a later change of active profile connection is not
                    // seen by this instance.
                    _currentUserProfileConnectionId = Mxp.App.State().ActiveUserProfileConnection.Id.Value;
                }
                return _currentUserProfileConnectionId.Value;
            }
        }
        
        /// <summary>
        /// Runs as async void from the command. The sorting save finishes before the grouping save,
        /// and the event is published afterwards whatever Notifications the saves returned. It
        /// carries null for a list with no selected column.
        /// </summary>
        private async void ApplySortingGrouping()
        {
            await SaveSortingColumnAsync();
            await SaveGroupingColumnAsync();
            var sortOrder = SortAscending ? ListSortOrder.Ascending : ListSortOrder.Descending;
            Mxp.Messenger.Publish(new SortingGroupingSelectionUpdatedEvent(this, new SortingGroupingSelectionEventArgs(ListSortingColumns.FirstOrDefault(x => x.IsSelected), 
                ListGroupingColumns.FirstOrDefault(x => x.IsSelected), sortOrder, ListType)));
        }

        private async Task<Notification> LoadGroupingColumnsListAsync()
        {
            var n = new Notification();
            // Grouping uses the work-order column set whatever the ListType, unlike sorting, which
            // passes ListType to pick its columns; the saved choice itself is still looked up per
            // list type.
            var savedListGroupingColumn = await _offlineStore.Settings.FetchListGroupingColumnAsync(CurrentUserProfileConnectionId, ListType, n);
            if (savedListGroupingColumn == null)
            {
                // first time just load the available columns unselected
                foreach (AvailableListGroupingColumn availableColumn in AvailableListGroupingColumns.GetAvailableWorkOrderListGroupingColumns())
                {
                    var column = new ListGroupingColumn() { ColumnName = availableColumn.ColumnName, DisplayName = availableColumn.DisplayName, IsSelected = false };
                    // This branch appends without clearing, so it relies on the list being empty,
                    // as it is on the first load of a new instance.
                    ListGroupingColumns.Add(column);
                }
            }
            else
            {
                // find the saved column's display name from the available columns
                // and add the remaining to the list unselected
                var nonSavedColumns = new System.Collections.Generic.List<AvailableListGroupingColumn>();
                // Example: available columns A, B, C with B saved give the final order B
                // (selected), A, C.
                foreach (AvailableListGroupingColumn c in AvailableListGroupingColumns.GetAvailableWorkOrderListGroupingColumns())
                {
                    if (savedListGroupingColumn.ColumnName != c.ColumnName)
                    {
                        nonSavedColumns.Add(new AvailableListGroupingColumn() { ColumnName = c.ColumnName, DisplayName = c.DisplayName });
                    }
                }
                // Clearing before adding makes the saved column always sit first.
                ListGroupingColumns.Clear();

                savedListGroupingColumn.IsSelected = true;

                // Update the display name from the AvailableListGroupingColumns list
                savedListGroupingColumn.DisplayName = AvailableListGroupingColumns.GetAvailableWorkOrderListGroupingColumns().Where(x => x.ColumnName == savedListGroupingColumn.ColumnName).Select(x => x.DisplayName).FirstOrDefault();
                ListGroupingColumns.Add(savedListGroupingColumn);

                foreach (AvailableListGroupingColumn c in nonSavedColumns)
                {
                    var nonSavedColumn = new ListGroupingColumn { ColumnName = c.ColumnName, DisplayName = c.DisplayName, IsSelected = false };
                    ListGroupingColumns.Add(nonSavedColumn);
                }
            }
            return n;
        }

        private async Task<Notification> LoadSortingColumnsListAsync()
        {
            var n = new Notification();
            var savedListSortingColumn = await _offlineStore.Settings.FetchListSortingColumnAsync(CurrentUserProfileConnectionId, ListType, n);
            if (savedListSortingColumn == null)
            {
                SortAscending = true; // default to asc
                // first time just load the available columns unselected
                foreach (AvailableListSortingColumn availableColumn in AvailableListSortingColumns.GetAvailableWorkOrderListSortingColumns(ListType))
                {
                    var column = new ListSortingColumn() { ColumnName = availableColumn.ColumnName, DisplayName = availableColumn.DisplayName, IsSelected = false };
                    ListSortingColumns.Add(column);
                }
            }
            else
            {
                // The stored direction is only read when a saved column exists; otherwise
                // ascending is kept.
                ListSortOrder sortOrder = await _offlineStore.Settings.FetchListSortOrderAsync(CurrentUserProfileConnectionId, ListType, n);

                // find the saved column's display name from the available columns
                // and add the remaining to the list unselected
                var nonSavedColumns = new System.Collections.Generic.List<AvailableListSortingColumn>();
                // Same rebuild as grouping: saved column first and selected, the rest in available
                // order.
                foreach (AvailableListSortingColumn c in AvailableListSortingColumns.GetAvailableWorkOrderListSortingColumns(ListType))
                {
                    if (savedListSortingColumn.ColumnName != c.ColumnName)
                    {
                        nonSavedColumns.Add(new AvailableListSortingColumn() { ColumnName = c.ColumnName, DisplayName = c.DisplayName });
                    }
                }
                ListSortingColumns.Clear();

                savedListSortingColumn.IsSelected = true;

                // Update the display name from the AvailableSortingColumns list
                savedListSortingColumn.DisplayName = AvailableListSortingColumns.GetAvailableWorkOrderListSortingColumns(ListType).Where(x => x.ColumnName == savedListSortingColumn.ColumnName).Select(x => x.DisplayName).FirstOrDefault();
                // Any stored order other than Ascending turns the toggle to descending.
                SortAscending = sortOrder == ListSortOrder.Ascending;
                ListSortingColumns.Add(savedListSortingColumn);

                foreach (AvailableListSortingColumn c in nonSavedColumns)
                {
                    var nonSavedColumn = new ListSortingColumn { ColumnName = c.ColumnName, DisplayName = c.DisplayName, IsSelected = false };
                    ListSortingColumns.Add(nonSavedColumn);
                }
            }
            return n;
        }

        private async Task<Notification> SaveGroupingColumnAsync()
        {
            // FirstOrDefault yields null when the user selected nothing, and that null is what
            // gets saved.
            ListGroupingColumn selectedListGroupingColumn = ListGroupingColumns.FirstOrDefault(column => column.IsSelected);
            return await _offlineStore.Settings.SaveListGroupingColumnAsync(CurrentUserProfileConnectionId, selectedListGroupingColumn, ListType);
        }

        private async Task<Notification> SaveSortingColumnAsync()
        {
            ListSortingColumn selectedListSortingColumn = ListSortingColumns.FirstOrDefault(column => column.IsSelected);
            // The direction travels with the sort column as a bool; the load reads it back through
            // FetchListSortOrderAsync.
            return await _offlineStore.Settings.SaveListSortingColumnAsync(CurrentUserProfileConnectionId, selectedListSortingColumn, ListType, SortAscending);
        }

        private void SelectListGroupingColumn(ListGroupingColumn groupingColumn)
        {
            // Selection is kept in the collection itself; ApplySortingGrouping later finds it
            // through IsSelected.
            ListGroupingColumns.SelectTag(groupingColumn);
        }

        private void SelectListSortingColumn(ListSortingColumn sortingColumn)
        {
            // The column saved and published for sorting is the first one with IsSelected set
            // after this call.
            ListSortingColumns.SelectTag(sortingColumn);
        }
    }
}
