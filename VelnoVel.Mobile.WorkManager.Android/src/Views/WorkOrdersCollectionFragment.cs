/*
 * Shows the work order list with its filter strip, search box, sync progress bar and toolbar
 * actions, all bound to WorkOrderCollectionViewModel. Each toolbar item and each contextual action
 * bar item runs one view model command. The view model's ContextMenu value starts or finishes the
 * contextual action bar; it is read when the activity is created and again on each
 * WorkOrderContextMenuHint. Selection hints update the bar's title and the undo label. Search
 * state lives in the view model's ListSettings. That lets an open search and its text be restored
 * whenever the options menu is rebuilt, while the search listeners are detached on pause and
 * re-attached on resume.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using MvvmCross.Binding.Extensions;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Hints;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.WorkManager.Features;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;
using System;
using Mx = VelnoVel.Mobile.Core.Mxp;
using SearchView = AndroidX.AppCompat.Widget.SearchView;

namespace VelnoVel.Mobile.WorkManager.Views
{
    [Register("velnovel.mobile.workmanager.views.WorkOrdersCollectionFragment")]
    public class WorkOrdersCollectionFragment : MxpFragment<WorkOrderCollectionViewModel>,
        SearchView.IOnQueryTextListener,
        ActionMode.ICallback,
        IMenuItemOnActionExpandListener
    {
        public WorkOrdersCollectionFragment()
        {
        }

        public WorkOrdersCollectionFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// The contextual action bar is non-null only while started by OnContextMenuChange, and
        /// OnHideContextMenu sets it back to null.
        /// </summary>
        private ActionMode _actionMode;
        /// <summary>
        /// True only while CreateSearchViewMenu re-expands a stored search, so text-change
        /// callbacks fired by that expansion keep the stored search text.
        /// </summary>
        private bool _expandingSearchView;
        /// <summary>
        /// Menu from the last OnPrepareOptionsMenu. The search expand and collapse handlers hide or
        /// show its items.
        /// </summary>
        private IMenu _menu;
        private ProgressBar _progressBar;
        private IMenuItem _searchItem;
        private SearchView _searchView;
        /// <summary>
        /// Menu of the current action bar, kept so that selection changes can relabel its items.
        /// </summary>
        private IMenu _selectedItemMenu;

        /// <summary>
        /// Null until a view model is set. The search handlers below dereference it without a
        /// check, so they expect a view model to exist by then.
        /// </summary>
        private WorkOrdersListSettings ListSettings => ViewModel?.ListSettings;

        /// <summary>
        /// Each known action bar item runs one command and reports the click as handled; any other
        /// id returns false.
        /// </summary>
        public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.WorkOrders_WorkOrderFeedback:
                    ViewModel.GiveWorkOrderFeedbackCommand.Execute();
                    return true;
                case Resource.Id.WorkOrders_Spares:
                    ViewModel.ShowSparesCommand.Execute();
                    return true;
                case Resource.Id.WorkOrders_UndoChanges:
                    ViewModel.ProcessUndoOfflineChangesCommand.Execute();
                    return true;
                case Resource.Id.WorkOrders_ViewChanges:
                    ViewModel.ShowChangeLogCommand.Execute();
                    return true;
            }

            return false;
        }

        public bool OnCreateActionMode(ActionMode mode, IMenu menu)
        {
            // The menu is filled only for list actions, but true is returned in every case, so the
            // mode starts either way.
            if (ViewModel.ContextMenu == WorkOrderContextMenu.ShowWorkOrderListActions)
            {
                mode.MenuInflater.Inflate(Resource.Menu.WorkOrderListAction, menu);

                // The title is the selection count; for example, 3 selected work orders give the
                // title "3".
                mode.Title = ViewModel.SelectionCount.ToString();

                menu.TranslateItem(Resource.Id.WorkOrders_WorkOrderFeedback, AppResources.ButtonFeedback);
                menu.TranslateItem(Resource.Id.WorkOrders_Spares, AppResources.ButtonSpares);
                menu.TranslateItem(Resource.Id.WorkOrders_ViewChanges, AppResources.ViewOfflineChanges);

                // A selected work order whose ServerId is null gets the delete-offline label, and
                // one with a ServerId gets the undo-changes label. With no selection, the undo
                // label is used.
                var isLocalWorkOrder = ViewModel?.SelectedWorkOrder?.WorkOrder != null && ViewModel.SelectedWorkOrder.WorkOrder.ServerId == null;
                menu.TranslateItem(Resource.Id.WorkOrders_UndoChanges,
                    isLocalWorkOrder
                        ? AppResources.ButtonDeleteOfflineWorkOrder
                        : AppResources.ButtonUndoWorkOrderOfflineChanges);

                _selectedItemMenu = menu;
            }

            return true;
        }

        /// <summary>
        /// When the bar is closed from the system side, this runs the same cleanup that clears
        /// _actionMode and runs HideContextMenuCommand.
        /// </summary>
        public void OnDestroyActionMode(ActionMode mode)
        {
            OnHideContextMenu();
        }

        public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
        {
            return true;
        }

        public bool OnMenuItemActionCollapse(IMenuItem item)
        {
            // Closing search clears the stored text and marks search closed, so a later menu
            // rebuild won't reopen it. It also shows the counts and the other menu items again.
            if (item.ItemId == Resource.Id.WorkOrders_SearchList)
            {
                ViewModel.CountsVisible = true;

                ListSettings.SearchString = string.Empty;
                ListSettings.SearchOpen = false;

                _menu?.SetItemsVisible(true);
                return true;
            }

            return false;
        }

        public bool OnMenuItemActionExpand(IMenuItem item)
        {
            // Opening search hides the counts and the other menu items and records the open state,
            // so it can be restored later.
            if (item.ItemId == Resource.Id.WorkOrders_SearchList)
            {
                ViewModel.CountsVisible = false;

                ListSettings.SearchOpen = true;

                _menu?.SetItemsVisible(false);
                return true;
            }

            return false;
        }

        public bool OnQueryTextChange(string newText)
        {
            // The filter command below still runs during the restore; only the stored text is left
            // untouched then.
            if (!_expandingSearchView)
            {
                // Do not update settings when reading stored settings
                ListSettings.SearchString = newText;
            }

            ViewModel.FilterWorkOrdersCommand.Execute();
            return true;
        }

        public bool OnQueryTextSubmit(string query)
        {
            // Empty submits are ignored, since typed text has already been filtered through
            // OnQueryTextChange.
            if (!string.IsNullOrEmpty(query))
            {
                ListSettings.SearchString = query;
                ViewModel.FilterWorkOrdersCommand.Execute();
            }
            
            return true;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // The stored context menu state is applied here, because starting the action bar needs
            // the activity.
            if (ViewModel != null)
            {
                OnContextMenuChange(ViewModel.ContextMenu);
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Without this, Android would not call the options-menu overrides below for this
            // fragment.
            HasOptionsMenu = true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            inflater.Inflate(Resource.Menu.WorkListActionBar, menu);

            // Must run after inflation, because it looks up the search item in the menu.
            CreateSearchViewMenu(menu);

            menu.TranslateItem(Resource.Id.WorkOrders_Grouping_Sorting, AppResources.MenuSorting);
            menu.TranslateItem(Resource.Id.WorkOrders_SearchList, AppResources.ButtonSearchList);
            menu.TranslateItem(Resource.Id.WorkOrders_FetchWorkOrders, AppResources.ButtonSync);
            menu.TranslateItem(Resource.Id.WorkOrders_ForceSyncUpdate, AppResources.ButtonForceSync);
            menu.TranslateItem(Resource.Id.WorkOrders_CancelSyncUpdate, AppResources.ButtonCancelSync);
            menu.TranslateItem(Resource.Id.WorkOrders_CreateWorkOrder, AppResources.ButtonWorkOrderCreate);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = BindingInflate(Resource.Layout.FragmentWorkOrders, inflater, container, false);

            // The filter chips scroll horizontally in a single row.
            var filtersList = view.FindViewById<MxpRecyclerView>(Resource.Id.Filters_list);
            filtersList.SetLayoutManager(new LinearLayoutManager(Context) { Orientation = LinearLayoutManager.Horizontal });

            var workList = view.FindViewById<MxpRecyclerView>(Resource.Id.WorkOrders_List);
            // Chooses a card layout per work order item.
            workList.ItemTemplateSelector = new WorkOrderCardSelector();

            // Tablets lay cards out in two columns, with the span lookup below deciding each
            // item's width; phones get no grid manager here.
            if (Resources.GetBoolean(Resource.Boolean.IsTablet))
            {
                var gridLayoutManager = new GridLayoutManager(Context, 2);
                gridLayoutManager.SetSpanSizeLookup(new WorkListSpanSizeLookup(workList.Adapter));
                workList.SetLayoutManager(gridLayoutManager);
            }

            SupportActionBar.Title = AppResources.LabelWorkList;

            _progressBar = view.FindViewById<ProgressBar>(Resource.Id.WorkOrders_Syncing);
            // Replaces the sync bar's indeterminate drawable with a smooth progress drawable that
            // uses accelerate-decelerate timing.
            _progressBar.IndeterminateDrawable = new MxpSmoothProgressDrawable.Builder(Activity)
                .Interpolator(new Android.Views.Animations.AccelerateDecelerateInterpolator())
                .Build();

            return view;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Ends any open action bar when the view is torn down.
            OnHideContextMenu();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.WorkOrders_Grouping_Sorting:
                    // Toggles the item's checked state before opening the grouping and sorting
                    // settings.
                    item.ToggleIsChecked();
                    ViewModel.ShowGroupingAndSortingSettingsViewCommand.Execute();
                    break;
                case Resource.Id.WorkOrders_FetchWorkOrders:
                    ViewModel.RefreshWorkOrdersCommand.Execute();
                    break;
                case Resource.Id.WorkOrders_ForceSyncUpdate:
                    ViewModel.ForceSyncCommand.Execute();
                    break;
                case Resource.Id.WorkOrders_CancelSyncUpdate:
                    ViewModel.CancelSyncCommand.Execute();
                    break;
                case Resource.Id.WorkOrders_CreateWorkOrder:
                    ViewModel.ShowWorkOrderCreateCommand.Execute();
                    break;
                default:
                    return base.OnOptionsItemSelected(item);
            }

            // Known items report handled; unknown ids have already gone to the base class.
            return true;
        }

        public override void OnPause()
        {
            // Listeners are detached while paused and re-attached in OnResume; the search view
            // itself is kept.
            CloseSearchViewMenu();
            base.OnPause();
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            base.OnPrepareOptionsMenu(menu);

            // Stored so that the search expand and collapse handlers can toggle the other items.
            _menu = menu;
            // The create item is shown only when the feature check allows creating work orders.
            menu.SetItemVisible(Resource.Id.WorkOrders_CreateWorkOrder, Mx.App.Features.CanCreateWorkOrder());
        }

        public override void OnResume()
        {
            base.OnResume();

            ViewModel?.RefreshIsBusy();
            ViewModel.TryLaunchCreateWorkOrderShortcut();

            // Re-attaches the listeners removed in OnPause. _searchItem is set together with
            // _searchView, so checking one covers both.
            if (_searchView != null)
            {
                _searchView.SetOnQueryTextListener(this);
                _searchItem.SetOnActionExpandListener(this);
            }
        }

        protected override void OnChangePresentation(IMxpPresentationHint hint)
        {
            if (hint.TryCast(out WorkOrderContextMenuHint wMenu))
            {
                OnContextMenuChange(wMenu.ContextMenu);
            }
            else if (hint.TryCast(out ListViewSelectedItemsChangedHint lHints))
            {
                // Selection changes matter only while the action bar is open.
                if (_actionMode != null)
                {
                    _actionMode.Title = lHints.SelectedItemCount.ToString();

                    var selectedWorkOrder = ViewModel?.SelectedWorkOrder?.WorkOrder;
                    // Applies the same ServerId labelling rule as OnCreateActionMode each time the
                    // selection changes. With no selected work order, the labels stay as they
                    // were.
                    if (selectedWorkOrder != null && _selectedItemMenu != null)
                    {
                        _selectedItemMenu.TranslateItem(Resource.Id.WorkOrders_ViewChanges, AppResources.ViewOfflineChanges);
                        var label = selectedWorkOrder.ServerId == null
                            ? AppResources.ButtonDeleteOfflineWorkOrder
                            : AppResources.ButtonUndoWorkOrderOfflineChanges;
                        _selectedItemMenu.TranslateItem(Resource.Id.WorkOrders_UndoChanges, label);
                    }
                }
            }

            base.OnChangePresentation(hint);
        }

        private void CloseSearchViewMenu()
        {
            if (_searchView != null)
            {
                _searchView.SetOnQueryTextListener(null);
                _searchItem.SetOnActionExpandListener(null);
            }
        }

        private void CreateSearchViewMenu(IMenu menu)
        {
            _searchItem = menu.FindItem(Resource.Id.WorkOrders_SearchList);
            // Assumes the menu layout puts an AndroidX SearchView on this item; the cast throws
            // otherwise.
            _searchView = (SearchView)_searchItem.ActionView;

            _searchView.SetOnQueryTextListener(this);
            _searchItem.SetOnActionExpandListener(this);

            // restore visibility and value from last use of the
            // search view, when returning to this view.
            if (ListSettings?.SearchOpen == true)
            {
                // The flag is raised only around the expansion, so the expand and text callbacks
                // it triggers don't replace the stored search string.
                _expandingSearchView = true;
                _searchItem.ExpandActionView();
                _expandingSearchView = false;

                var query = ListSettings.SearchString;
                // A stored query such as "pump" is set and submitted, which runs OnQueryTextSubmit
                // and the filter. A null query is set without submitting.
                _searchView.SetQuery(query, query != null);
            }
        }

        private void OnContextMenuChange(WorkOrderContextMenu contextMenu)
        {
            if (contextMenu == WorkOrderContextMenu.ShowWorkOrderListActions)
            {
                // Start the CAB
                if (_actionMode == null)
                    _actionMode = Activity.StartActionMode(this);
                return;
            }

            if (contextMenu == WorkOrderContextMenu.HideContextMenu)
            {
                // Hide the CAB
                OnHideContextMenu();
            }
        }

        /// <summary>
        /// Does nothing when no bar is open. Otherwise it finishes the bar, clears the field and
        /// tells the view model the menu is hidden, if a view model is still set.
        /// </summary>
        private void OnHideContextMenu()
        {
            if (_actionMode != null)
            {
                _actionMode.Finish();
                _actionMode = null;

                ViewModel?.HideContextMenuCommand.Execute();
            }
        }


        /// <summary>
        /// Decides how many of the two tablet grid columns each item spans.
        /// </summary>
        private class WorkListSpanSizeLookup : GridLayoutManager.SpanSizeLookup
        {
            public WorkListSpanSizeLookup(IMxpRecyclerAdapter adapter)
            {
                Adapter = adapter;
            }

            private IMxpRecyclerAdapter Adapter { get; }

            public override int GetSpanSize(int position)
            {
                // Count here is the extension from MvvmCross.Binding.Extensions applied to
                // ItemsSource.
                if (Adapter.ItemsSource.Count() == 0)
                {
                    // Show empty list 2/2 instead of 1/2
                    return 2;
                }

                // With items, each card takes one column; for example, 5 cards fill 3 rows, and
                // the last row is half empty.
                return 1;
            }
        }
    }
}
