/*
 * Shows a work order's tasks as a horizontal not-started list and a main task list, with search,
 * filter, complete-all and a multi-select action mode. The fragment itself is the SearchView query
 * listener, the search item's expand listener and the ActionMode callback. Search text and open
 * state therefore go straight into the view model's ListSettings and trigger RefreshTasksCommand.
 * The view model's ContextMenu value, delivered on resume or through
 * WorkOrderTasksContextMenuHint, starts or finishes the action mode and suspends or resumes the
 * parent DetailsFragment's navigation. On tablets the main list is a two-column grid whose span
 * sizes and spacing depend on the adapter's view types.
 */
using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using MvvmCross.Binding.Extensions;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Hints;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
    [Register("velnovel.mobile.workmanager.views.WorkOrderTasksFragment")]
    public class WorkOrderTasksFragment : MxpFragment, SearchView.IOnQueryTextListener, ActionMode.ICallback, IMenuItemOnActionExpandListener
    {
        /// <summary>
        /// Adds spacing around rows of view type 1 or 2: left, right and bottom always, but top
        /// only for position 0, so adjacent rows share one gap. With space 16, the first row gets
        /// 16 on every side and later rows get 0 on top and 16 below, which leaves 16 between rows.
        /// Other view types keep the offsets the base call set.
        /// </summary>
        public class TaskItemDecoration : RecyclerView.ItemDecoration
        {
            private TasksAdapter _adapter;
            private int _space;

            public TaskItemDecoration(TasksAdapter adapter, int space)
            {
                _adapter = adapter;
                _space = space;
            }

            public override void GetItemOffsets(Android.Graphics.Rect outRect, Android.Views.View view, RecyclerView parent, RecyclerView.State state)
            {
                base.GetItemOffsets(outRect, view, parent, state);
                int position = parent.GetChildLayoutPosition(view);
                int viewType = _adapter.GetItemViewType(position);
                if (viewType == 2 || viewType == 1)
                {
                    outRect.Left = _space;
                    outRect.Bottom = _space;
                    outRect.Right = _space;
                    if (position == 0)
                    {
                        outRect.Top = _space;
                    }
                    else
                    {
                        outRect.Top = 0;
                    }
                }
            }
        }

        private class TasksSpanSizeLookup : GridLayoutManager.SpanSizeLookup
        {
            public TasksSpanSizeLookup(TasksAdapter adapter)
            {
                Adapter = adapter;
            }

            private TasksAdapter Adapter { get; }

            /// <summary>
            /// Uses the full two-column width by default and for an empty list, and one column for
            /// view types 1 and 2. Task rows of those types therefore sit two per line, while every
            /// other row spans the grid.
            /// </summary>
            public override int GetSpanSize(int position)
            {
                var spanSize = 2;
                if (Adapter.ItemsSource.Count() == 0)
                {
                    spanSize = 2;
                }
                else
                {
                    int viewType = Adapter.GetItemViewType(position);
                    if (viewType == 1 || viewType == 2)
                    {
                        spanSize = 1;
                    }
                }

                return spanSize;
            }
        }

        public WorkOrderTasksFragment()
        {
        }

        public WorkOrderTasksFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Only the complete item is handled, and it runs CompleteSelectedTasksCommand; returning
        /// false leaves other items unhandled.
        /// </summary>
        public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
        {
            bool result;
            if (item.ItemId == Resource.Id.action_complete)
            {
                TasksViewModel.CompleteSelectedTasksCommand.Execute();
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Returns true in every case, so the action mode starts even when the view model isn't in
        /// list-actions state, in which case its menu stays empty.
        /// </summary>
        public bool OnCreateActionMode(ActionMode mode, IMenu menu)
        {
            if (TasksViewModel.ContextMenu == WorkOrderTasksContextMenu.ShowWorkTaskListActions)
            {
                mode.MenuInflater.Inflate(Resource.Menu.selectmany, menu);
                menu.TranslateItem(Resource.Id.action_complete, AppResources.ButtonCompleteAll);
            }
            return true;
        }

        /// <summary>
        /// Finishing the mode, whether the user does it or code does, ends here and goes through
        /// OnHideContextMenu, which clears _actionMode and tells the view model to hide its context
        /// menu.
        /// </summary>
        public void OnDestroyActionMode(ActionMode mode)
        {
            OnHideContextMenu();
        }

        public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
        {
            return true;
        }

        // IMenuItemOnActionExpandListener

        public bool OnMenuItemActionCollapse(IMenuItem item)
        {
            // Collapsing the search clears the search text and marks search as closed; returning
            // true lets the item collapse.
            if (item.ItemId == Resource.Id.action_list_search)
            {
                TasksViewModel.ListSettings.SearchString = string.Empty;
                TasksViewModel.ListSettings.SearchOpen = false;
                return true;
            }
            return false;
        }

        public bool OnMenuItemActionExpand(IMenuItem item)
        {
            // Records that search is open; CreateSearchViewMenu reads this to expand the item
            // again when the menu is recreated.
            if (item.ItemId == Resource.Id.action_list_search)
            {
                TasksViewModel.ListSettings.SearchOpen = true;
                return true;
            }
            return false;
        }

        // SearchView.IOnQueryTextListener

        public bool OnQueryTextChange(string newText)
        {
            // _expandingSearchView is true only while CreateSearchViewMenu expands the item
            // itself, so a text change raised then doesn't overwrite the saved search string. The
            // list is refreshed either way.
            if (!_expandingSearchView)
            {
                TasksViewModel.ListSettings.SearchString = newText;
            }

            TasksViewModel.RefreshTasksCommand.Execute();
            return true;
        }

        public bool OnQueryTextSubmit(string query)
        {
            // Empty submissions are ignored, leaving the current search string and list as they
            // are.
            if (!string.IsNullOrEmpty(query))
            {
                TasksViewModel.ListSettings.SearchString = query;
                TasksViewModel.RefreshTasksCommand.Execute();
            }

            return true;
        }

        public override string ViewModelTag => "WorkOrder_TasksTab";

        protected TasksViewModel TasksViewModel => ViewModel as TasksViewModel;

        /// <summary>
        /// Hold the running action mode, the search item and its SearchView from the latest options
        /// menu, and the flag that marks a programmatic expand.
        /// </summary>
        private ActionMode _actionMode;
        private IMenuItem _searchItem;
        private SearchView _searchView;
        private bool _expandingSearchView;

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // Passes the work order code, or null when no view model or work order is available.
            this.SetHomeAsUpIndicator(TasksViewModel?.WorkOrder?.Code);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            HasOptionsMenu = true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            // Inflates the same selectmany menu the action mode uses, so the complete item here
            // runs CompleteAllCommand while the action mode's item runs
            // CompleteSelectedTasksCommand.
            inflater.Inflate(Resource.Menu.selectmany, menu);
            CreateSearchViewMenu(menu);

            menu.TranslateItem(Resource.Id.action_complete, AppResources.ButtonCompleteAll);
            menu.TranslateItem(Resource.Id.action_list_search, AppResources.ButtonSearchList);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = BindingInflate(Resource.Layout.task_fragment, inflater, container, false);

            var notStartedList = view.FindViewById<MxpRecyclerView>(Resource.Id.notstarted_recyclerview);
            // The not-started list scrolls horizontally on every device.
            notStartedList.SetLayoutManager(new LinearLayoutManager(Context) { Orientation = MxpRecyclerView.Horizontal });

            var inProgressList = view.FindViewById<MxpRecyclerView>(Resource.Id.recyclerview);
            var adapter = new TasksAdapter((MvvmCross.Platforms.Android.Binding.BindingContext.IMvxAndroidBindingContext)BindingContext);
            inProgressList.Adapter = adapter;

            int space = Resources.GetDimensionPixelSize(Resource.Dimension.spacelist);
            inProgressList.AddItemDecoration(new TaskItemDecoration(adapter, space));

            // Only tablets get the grid; the item decoration above applies on every device.
            if (Resources.GetBoolean(Resource.Boolean.is_tablet))
            {
                var layoutManager = new GridLayoutManager(Context, 2);
                layoutManager.SetSpanSizeLookup(new TasksSpanSizeLookup(adapter));
                inProgressList.SetLayoutManager(layoutManager);
            }
            return view;
        }


        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int itemId = item.ItemId;
            // Filter opens the groupings view, complete runs CompleteAllCommand, and any other
            // item goes to the base class.
            if (itemId != Resource.Id.action_filter)
            {
                if (itemId == Resource.Id.action_complete)
                {
                    TasksViewModel.CompleteAllCommand.Execute();
                    return true;
                }
            }
            else
            {
                TasksViewModel.ShowGroupingsViewCommand.Execute();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        public override void OnPause()
        {
            // Detaches the search listeners while paused so events from the search view don't
            // reach the view model; OnResume attaches them again.
            CloseSearchViewMenu();

            base.OnPause();
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            base.OnPrepareOptionsMenu(menu);

            if (TasksViewModel == null)
            {
                return;
            }

            // The complete item follows CompleteAllCommand.CanExecute each time the menu is
            // prepared, while filter is always shown.
            var completeAllOptionEnabled = TasksViewModel.CompleteAllCommand.CanExecute();

            menu.SetItemVisible(Resource.Id.action_complete, completeAllOptionEnabled);
            menu.SetItemVisible(Resource.Id.action_filter, true);
        }


        public override void OnResume()
        {
            base.OnResume();

            // _searchView stays null until the first OnCreateOptionsMenu, so before then there is
            // nothing to attach again.
            if (_searchView != null)
            {
                _searchView.SetOnQueryTextListener(this);
                _searchItem.SetOnActionExpandListener(this);
            }

            if (TasksViewModel != null)
            {
                // resumed = true starts the action mode again if the view model is still in
                // list-actions state, but skips the parent navigation calls.
                OnContextMenuChange(TasksViewModel.ContextMenu, true);
            }
        }

        protected override void OnChangePresentation(IMxpPresentationHint hint)
        {
            if (hint is WorkOrderTasksContextMenuHint contextMenuHint)
            {
                OnContextMenuChange(contextMenuHint.ContextMenu);
            }
            else if (hint is ListViewSelectedItemsChangedHint selectedItemsChangedHint && _actionMode != null)
            {
                // When the last selected item is deselected, the action mode is closed through the
                // same path as a user dismissal, which also hides the context menu in the view
                // model.
                if (selectedItemsChangedHint.SelectedItemCount == 0)
                {
                    OnDestroyActionMode(_actionMode);
                }
            }
            else
            {
                // Only hints not handled above reach the base class; a selection hint that arrives
                // with no action mode running also ends up here.
                base.OnChangePresentation(hint);
            }
        }

        private void CloseSearchViewMenu()
        {
            if (_searchView != null)
            {
                _searchView.SetOnQueryTextListener(null);
                _searchItem.SetOnActionExpandListener(null);
            }
        }

      
        /// <summary>
        /// Must run for each new options menu because it caches the item and view from that menu.
        /// If ListSettings says search was open, the item is expanded while _expandingSearchView is
        /// set, and then the saved text is put back. That text is submitted when it isn't null, so
        /// a saved string such as "pump" also passes through OnQueryTextSubmit and refreshes the
        /// list.
        /// </summary>
        private void CreateSearchViewMenu(IMenu menu)
        {
            _searchItem = menu.FindItem(Resource.Id.action_list_search);
            _searchView = (SearchView)_searchItem.ActionView;

            _searchView.SetOnQueryTextListener(this);
            _searchItem.SetOnActionExpandListener(this);

            if (TasksViewModel.ListSettings?.SearchOpen ?? false)
            {
                _expandingSearchView = true;
                _searchItem.ExpandActionView();
                _expandingSearchView = false;
                string searchString = TasksViewModel.ListSettings.SearchString;
                _searchView.SetQuery(searchString, searchString != null);
            }
        }

        /// <summary>
        /// Starts at most one action mode. Unless resumed is set, entering list actions suspends
        /// the parent DetailsFragment's navigation and hiding them resumes it; the resume path
        /// skips both, so only hint-driven changes call them.
        /// </summary>
        private void OnContextMenuChange(WorkOrderTasksContextMenu contextMenu, bool resumed = false)
        {
            if (contextMenu == WorkOrderTasksContextMenu.ShowWorkTaskListActions)
            {
                if (_actionMode == null)
                {
                    _actionMode = Activity.StartActionMode(this);
                }
                if (!resumed)
                {
                    (ParentFragment as Views.DetailsFragment).SuspendNavigation();
                }
            }
            else if (contextMenu == WorkOrderTasksContextMenu.HideContextMenu)
            {
                if (_actionMode != null)
                {
                    _actionMode.Finish();
                    _actionMode = null;
                }
                if (!resumed)
                {
                    (ParentFragment as Views.DetailsFragment).ResumeNavigation();
                }
            }
        }



        /// <summary>
        /// Requires _actionMode to be set. The mode is finished and cleared before the view model
        /// is told to hide the context menu, and a missing view model skips only that last step.
        /// </summary>
        private void OnHideContextMenu()
        {
            _actionMode.Finish();
            _actionMode = null;
            TasksViewModel?.HideContextMenuCommand.Execute();
        }
    }
}
