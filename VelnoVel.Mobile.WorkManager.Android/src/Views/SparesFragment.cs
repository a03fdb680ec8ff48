/*
 * Shows a work order's spares list with a toolbar search box, add-spare menu items, and a
 * contextual action bar for approving or issuing all spares in batch mode. The options menu, the
 * search box and the action bar all read and write the view model's ListSettings and ContextMenu.
 * After each search or context-menu change, ApplyAddSpareMenuRules runs again on the stored menu
 * to keep item visibility in step. Context-menu changes come from presentation hints or from
 * OnResume, and both go through OnContextMenuChange, which starts or finishes the action bar held
 * in _actionMode. Search listeners are attached when the menu is built and on resume, and detached
 * on pause.
 */
using System;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Android.OS;
using Android.Runtime;
using Android.Views;
using VelnoVel.Mobile.Core.Hints;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.WorkManager.Features;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.ViewModels;
using Android.App;
using MvvmCross;
using MvvmCross.Binding.Extensions;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.Views
{
    [global::Android.Runtime.Register("velnovel.mobile.workmanager.views.SparesFragment")]
    public class SparesFragment : MxpFragment, SearchView.IOnQueryTextListener, ActionMode.ICallback, IMenuItemOnActionExpandListener
    {
        /// <summary>
        /// Used only by the two-column tablet grid so that some rows take the full width. For
        /// example, with four spares and one error message row, each spare takes one column and the
        /// error row takes both.
        /// </summary>
        private class SparesSpanSizeLookup : GridLayoutManager.SpanSizeLookup
        {
            public SparesSpanSizeLookup(SparesAdapter adapter)
            {
                Adapter = adapter;
            }

            private SparesAdapter Adapter { get; }

            /// <summary>
            /// The empty-list check comes first, so for an empty list every row spans both columns,
            /// whatever its view type; otherwise only error message rows do.
            /// </summary>
            public override int GetSpanSize(int position)
            {
                int spanSize = 1;
                if (Adapter.ItemsSource.Count() == 0)
                {
                    spanSize = 2;
                }
                else if (Adapter.GetItemViewType(position) == (int)SparesAdapter.ViewType.ErrorMessage)
                {
                    spanSize = 2;
                }
                return spanSize;
            }
        }

        /// <summary>
        /// Set by CreateSearchViewMenu together with _searchItem; OnResume and CloseSearchViewMenu
        /// check only this field before using both.
        /// </summary>
        private SearchView _searchView;
        private IMenuItem _searchItem;
        /// <summary>
        /// True only while CreateSearchViewMenu re-expands a search that was left open, so
        /// OnQueryTextChange does not overwrite the saved SearchString during that expansion.
        /// </summary>
        private bool _expandingSearchView;
        /// <summary>
        /// Stays null until OnCreateOptionsMenu runs; until then ApplyAddSpareMenuRules does
        /// nothing when called from search or context-menu callbacks.
        /// </summary>
        private IMenu _menu;
        /// <summary>
        /// The batch action bar, or null when none is open; cleared before Finish is called so the
        /// re-entrant OnDestroyActionMode does not finish it again.
        /// </summary>
        private ActionMode _actionMode;
  
        public SparesFragment()
        {
        }

        public SparesFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Handles the buttons on the batch action bar; returning false for any other item leaves
        /// it to other handlers.
        /// </summary>
        public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.ApproveAllSparesMenuItem:
                    SparesViewModel.ApproveSparesCommand.Execute(null);
                    return true;
                case Resource.Id.IssueAllSparesMenuItem:
                    SparesViewModel.IssueSparesCommand.Execute(null);
                    return true;
            }

            return false;
        }

        public bool OnCreateActionMode(ActionMode mode, IMenu menu)
        {
            // Items are inflated only in batch mode with the phase-2 feature on; because true is
            // still returned, the action bar opens empty in any other case.
            if (SparesViewModel.ContextMenu == TaskSparesContextMenu.BatchOperations &&
                Mxp.App.Features.CanAddAndEditSparesPhase2())
            {
                mode.MenuInflater.Inflate(Resource.Menu.ApproveSpares, menu);

                menu.TranslateItem(Resource.Id.ApproveAllSparesMenuItem, AppResources.ButtonApproveAll);
                menu.TranslateItem(Resource.Id.IssueAllSparesMenuItem, AppResources.ButtonIssueAll);

                menu.SetItemVisible(Resource.Id.ApproveAllSparesMenuItem, SparesViewModel.CanApproveAll);
                menu.SetItemVisible(Resource.Id.IssueAllSparesMenuItem, SparesViewModel.CanIssueAll);
            }

            return true;
        }

        /// <summary>
        /// Called both by the framework when the bar closes and directly when the selection
        /// empties; _actionMode is cleared before Finish, which calls back here, so the repeat
        /// call does not finish it twice.
        /// </summary>
        public void OnDestroyActionMode(ActionMode mode)
        {
            if (_actionMode != null)
            {
                var actionMode = _actionMode;
                _actionMode = null;
                actionMode.Finish();
            }

            // Closing the bar, whether the user closes it or the selection empties, also takes the
            // view model out of batch mode.
            if (SparesViewModel.ContextMenu == TaskSparesContextMenu.BatchOperations)
            {
                SparesViewModel.ExitBatchOperationMode();
            }
        }

        public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
        {
            return true;
        }

        public bool OnMenuItemActionCollapse(IMenuItem item)
        {
            // Closing search clears the saved query, and re-running the menu rules shows the add
            // items again, because those rules hide them while search is open.
            if (item.ItemId == Resource.Id.SearchMenuItem)
            {
                ListSettings.SearchString = string.Empty;
                ListSettings.SearchOpen = false;

                ApplyAddSpareMenuRules(_menu);
            }

            return true;
        }

        public bool OnMenuItemActionExpand(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.SearchMenuItem)
            {
                // Marking search as open makes ApplyAddSpareMenuRules hide the add items while the
                // search box is expanded.
                ListSettings.SearchOpen = true;
               
                ApplyAddSpareMenuRules(_menu);
            }

            return true;
        }

        public bool OnQueryTextChange(string newText)
        {
            if (!_expandingSearchView)
            {
                ListSettings.SearchString = newText;
            }

            // The filter runs on every text change, including during a restore, when it uses the
            // SearchString that was already saved.
            SparesViewModel.FilterSparesCommand.Execute(null);

            return true;
        }

        public bool OnQueryTextSubmit(string query)
        {
            // An empty submit is accepted but leaves the search string and the filter as they are.
            if (string.IsNullOrEmpty(query))
            {
                return true;
            }

            ListSettings.SearchString = query;

            SparesViewModel.FilterSparesCommand.Execute(null);

            return true;
        }

        /// <summary>
        /// Null when the bound view model does not implement ISparesViewModel, and ListSettings is
        /// then null too.
        /// </summary>
        protected ISparesViewModel SparesViewModel => ViewModel as ISparesViewModel;

        private Models.WorkOrderSparesListSettings ListSettings => SparesViewModel?.ListSettings;

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            this.SetHomeAsUpIndicator(AppResources.LabelSparesList);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Without this flag the options-menu callbacks below are not called for this fragment.
            HasOptionsMenu = true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            // Kept so that later hint and search callbacks can re-apply the visibility rules to
            // this same menu.
            _menu = menu;

            inflater.Inflate(Resource.Menu.Spares, menu);
            ApplyAddSpareMenuRules(menu);

            // Search is wired last because it may expand the search view and restore the saved
            // query, which triggers the collapse/expand and query listeners.
            CreateSearchViewMenu(menu);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View root = this.BindingInflate(Resource.Layout.SparesFragment, inflater, container, false);

            MxpRecyclerView notificationItemsView = root.FindViewById<MxpRecyclerView>(Resource.Id.spares_notifications);
            // The notifications row scrolls horizontally, separately from the spares list.
            LinearLayoutManager notificationLayoutManager = new LinearLayoutManager(Context) { Orientation = LinearLayoutManager.Horizontal };
            notificationItemsView.SetLayoutManager(notificationLayoutManager);

            MxpRecyclerView sparesView = root.FindViewById<MxpRecyclerView>(Resource.Id.spares_items);
            SparesAdapter adapter = new SparesAdapter((IMvxAndroidBindingContext)BindingContext);
            sparesView.Adapter = adapter;
            // On tablets the spares list becomes a two-column grid; on phones no layout manager is
            // set here.
            if (Resources.GetBoolean(Resource.Boolean.isTablet))
            {
                GridLayoutManager gridLayoutManager = new GridLayoutManager(Context, 2);
                gridLayoutManager.SetSpanSizeLookup(new SparesSpanSizeLookup(adapter));
                sparesView.SetLayoutManager(gridLayoutManager);
            }

            return root;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.AddSpareMenuItem:
                    // Each add item passes a different TaskSpareCreation kind to the same add
                    // command.
                    SparesViewModel.AddSpareCommand.Execute(TaskSpareCreation.Stock);
                    return true;
                case Resource.Id.AddCodedNonStockSpareMenuItem:
                    SparesViewModel.AddSpareCommand.Execute(TaskSpareCreation.NonStock);
                    return true;
                case Resource.Id.AddDirectPurchaseSpareMenuItem:
                    SparesViewModel.AddSpareCommand.Execute(TaskSpareCreation.Direct);
                    return true;
                case Resource.Id.AddContractorSpareMenuItem:
                    SparesViewModel.AddSpareCommand.Execute(TaskSpareCreation.Contractor);
                    return true;
                case Resource.Id.ApproveAllSparesMenuItem:
                    SparesViewModel.ApproveAllSparesCommand.Execute(null);
                    return true;
                case Resource.Id.IssueAllSparesMenuItem:
                    SparesViewModel.IssueAllSparesCommand.Execute(null);
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

     
        public override void OnPause()
        {
            // Detaching the listeners stops search callbacks from writing ListSettings while
            // paused; OnResume attaches them again.
            CloseSearchViewMenu();
            base.OnPause();
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            base.OnPrepareOptionsMenu(menu);

            // Re-applied on each prepare so visibility follows the current view model state.
            ApplyAddSpareMenuRules(menu);
        }

        public override void OnResume()
        {
            base.OnResume();

            if (_searchView != null)
            {
                _searchView.SetOnQueryTextListener(this);
                _searchItem.SetOnActionExpandListener(this);
            }

            if (SparesViewModel != null)
            {
                // Re-applying the stored context menu restarts the batch action bar if the view
                // model is still in batch mode, or closes a stale one otherwise.
                OnContextMenuChange(SparesViewModel.ContextMenu);
            }
        }

        protected override void OnChangePresentation(IMxpPresentationHint hint)
        {
            if (hint.TryCast(out TaskSparesContextMenuHint contextMenuHint))
            {
                OnContextMenuChange(contextMenuHint.ContextMenu);
            }
            else if (hint.TryCast(out ListViewSelectedItemsChangedHint selectedItemsHint))
            {
                // An emptied selection closes the open bar through OnDestroyActionMode, which also
                // exits batch mode.
                if (_actionMode != null && selectedItemsHint.SelectedItemCount == 0)
                {
                    OnDestroyActionMode(_actionMode);
                }
            }

            base.OnChangePresentation(hint);
        }

        /// <summary>
        /// Example: ContextMenu is Default, feedback is allowed, WorkTaskId has no value, the basic
        /// add feature is on, phase 2 is off and search is closed. The add menu and stock item are
        /// then shown, and the non-stock, direct purchase and contractor items are hidden. Opening
        /// search hides all five.
        /// </summary>
        private void ApplyAddSpareMenuRules(IMenu menu)
        {
            if (menu != null)
            {
                menu.TranslateItem(Resource.Id.SearchMenuItem, AppResources.ButtonSearchList);
                menu.TranslateItem(Resource.Id.AddSpareMenuItem, AppResources.StockItem);
                menu.TranslateItem(Resource.Id.AddCodedNonStockSpareMenuItem, AppResources.CodedNonStockItem);
                menu.TranslateItem(Resource.Id.AddDirectPurchaseSpareMenuItem, AppResources.DirectPurchaseItem);
                menu.TranslateItem(Resource.Id.AddContractorSpareMenuItem, AppResources.ContractorItem);
                menu.TranslateItem(Resource.Id.ApproveAllSparesMenuItem, AppResources.ApproveAll);
                menu.TranslateItem(Resource.Id.IssueAllSparesMenuItem, AppResources.IssueAll);

                menu.SetItemVisible(Resource.Id.ApproveAllSparesMenuItem, SparesViewModel.CanApproveAll);
                menu.SetItemVisible(Resource.Id.IssueAllSparesMenuItem, SparesViewModel.CanIssueAll);

                bool canAddSpares = false;
                bool canAddSparesCreation = false;

                if (SparesViewModel.ContextMenu == TaskSparesContextMenu.Default && SparesViewModel.CanDoFeedback)
                {
                    // Spares can only be added from here when no specific work task is set.
                    if (!SparesViewModel.WorkTaskId.HasValue)
                    {
                        canAddSpares = Mxp.App.Features.CanAddAndEditSpares() && !SparesViewModel.ListSettings.SearchOpen;

                        canAddSparesCreation = Mxp.App.Features.CanAddAndEditSparesPhase2() && canAddSpares;
                    }
                }

                menu.SetItemVisible(Resource.Id.AddSparesMenuItem, canAddSpares);
                menu.SetItemVisible(Resource.Id.AddSpareMenuItem, canAddSpares);
                menu.SetItemVisible(Resource.Id.AddCodedNonStockSpareMenuItem, canAddSparesCreation);
                menu.SetItemVisible(Resource.Id.AddDirectPurchaseSpareMenuItem, canAddSparesCreation);
                menu.SetItemVisible(Resource.Id.AddContractorSpareMenuItem, canAddSparesCreation);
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

        private void CreateSearchViewMenu(IMenu menu)
        {
            _searchItem = menu.FindItem(Resource.Id.SearchMenuItem);

            // The search item's action view is expected to be a SearchView; the cast throws
            // otherwise.
            _searchView = (SearchView)_searchItem.ActionView;
            _searchView.SetOnQueryTextListener(this);
            _searchItem.SetOnActionExpandListener(this);

            // When the SearchView is opened, expand it, and setup the query text, if needed
            if (ListSettings?.SearchOpen ?? false)
            {
                _expandingSearchView = true;
                _searchItem.ExpandActionView();
                _expandingSearchView = false;
                string searchPhrase = ListSettings.SearchString;
                // Passing true when a phrase exists also submits it, which calls OnQueryTextSubmit
                // and runs the filter.
                _searchView.SetQuery(searchPhrase, searchPhrase != null);
            }
        }

        /// <summary>
        /// None and Default close any approve action bar; BatchOperations starts one only if none is
        /// open. Any other value throws.
        /// </summary>
        private void OnContextMenuChange(TaskSparesContextMenu contextMenu)
        {
            switch (contextMenu)
            {
                case TaskSparesContextMenu.None:
                case TaskSparesContextMenu.Default:
                    if (_actionMode != null)
                    {
                        var actionMode = _actionMode;
                        _actionMode = null;
                        actionMode.Finish();
                    }
                    break;
                case TaskSparesContextMenu.BatchOperations:
                    if (_actionMode == null)
                    {
                        // StartActionMode calls back into OnCreateActionMode with this fragment as
                        // the callback.
                        _actionMode = Activity.StartActionMode(this);
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(contextMenu), contextMenu, null);
            }

            // Runs on every context-menu change so the add items follow batch mode.
            ApplyAddSpareMenuRules(_menu);
        }
    }
}
