/*
 * Provides a generic base for lookup lists searched from a toolbar SearchView, typed by the item
 * view model and lookup context of the bound IListLookupViewModel. OnCreateView binds the list
 * layout, attaches the adapter and sets up the progress bar. OnCreateOptionsMenu stores the menu,
 * search item and search view and registers this fragment as their listener. After that, typing
 * filters locally or waits for a submit depending on the lookup context, and expanding or
 * collapsing the search item toggles search mode and the submit item. The SearchOpen flag lets a
 * rebuilt menu reopen the search with its saved phrase.
 */
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Java.Interop;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using Google.Android.Material.FloatingActionButton;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.Plugins.Barcode;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;
using SearchView = AndroidX.AppCompat.Widget.SearchView;

namespace VelnoVel.Mobile.WorkManager.Views
{
    public abstract class ListLookupFragment<TItemViewModel, TLookupContext> : MxpFragment, SearchView.IOnQueryTextListener,
        IMenuItemOnActionExpandListener
        where TItemViewModel : ListLookupItemViewModel
        where TLookupContext : ListLookupContext
    {
        /// <summary>
        /// Set only while ExpandSearchAction expands the search item, so that text changes raised
        /// by the expansion do not overwrite the saved SearchPhrase.
        /// </summary>
        private bool _expandingSearchView;
        /// <summary>
        /// Null until OnCreateOptionsMenu runs. The expand and collapse handlers use it unchecked
        /// because they are registered only after it is assigned.
        /// </summary>
        private IMenu _menu;
        private ProgressBar _progressBar;
        private IMenuItem _searchItem;
        private SearchView _searchView;

        protected ListLookupFragment()
        {
        }

        protected ListLookupFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public bool OnMenuItemActionCollapse(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.searchAction)
            {
                // Collapsing the search leaves search mode in the view model and hides the submit
                // item; any other item falls through with false.
                ListLookupViewModel.ExitSearchMode();

                _menu.SetItemVisible(Resource.Id.menuSearch, false);

                return true;
            }

            return false;
        }

        public bool OnMenuItemActionExpand(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.searchAction)
            {
                ListLookupViewModel.SearchOpen = true;

                _menu.SetItemVisible(Resource.Id.menuSearch, true);

                return true;
            }

            return false;
        }

        public bool OnQueryTextChange(string newText)
        {
            if (!_expandingSearchView)
            {
                ListLookupViewModel.SearchPhrase = newText;

                // The online-only setting comes from the lookup context. When it is set, text
                // changes only store the phrase and searching waits for a submit.
                if (!(ListLookupViewModel.LookupContext.SearchOnlineOnly))
                {
                    ListLookupViewModel.FilterCommand.Execute();
                }
            }

            return true;
        }

        public bool OnQueryTextSubmit(string query)
        {
            // Empty queries, and submits while a search is running, are ignored. Returning true in
            // every case tells the search view the submit was handled.
            if (!string.IsNullOrEmpty(query) && !ListLookupViewModel.SearchBusy)
            {
                ListLookupViewModel.SearchPhrase = query;

                ListLookupViewModel.SubmitSearchCommand.Execute();
            }

            return true;
        }

        public IListLookupViewModel<TItemViewModel, TLookupContext> ListLookupViewModel =>
            ViewModel as IListLookupViewModel<TItemViewModel, TLookupContext>;

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // While search is open the title is ButtonSearchList. Otherwise it is the lookup
            // context's ViewTitle, which is null when the view model or its context is missing.
            this.SetHomeAsUpIndicator(ListLookupViewModel?.SearchOpen == true
                ? AppResources.ButtonSearchList
                : ListLookupViewModel?.LookupContext?.ViewTitle);

            if (ListLookupViewModel != null)
            {
                // Replays the current context menu as a hint. This only has an effect if the
                // options menu already exists.
                OnContextMenuChange(new ListLookupContextMenuHint(ViewModel,
                    ListLookupViewModel.ContextMenu));
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            HasOptionsMenu = true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            inflater.Inflate(Resource.Menu.menu_list, menu);

            CreateSearchViewMenu(menu);

            // Picks the search item's label by the same rule as the home title, including null
            // when no lookup context is bound.
            var titleId = ListLookupViewModel?.SearchOpen == true
                ? AppResources.ButtonSearchList
                : ListLookupViewModel?.LookupContext?.ViewTitle;

            menu.TranslateItem(Resource.Id.searchAction, titleId);
        }

        public override View OnCreateView(
            LayoutInflater inflater,
            ViewGroup container,
            Bundle savedInstanceState)
        {
            var view = BindingInflate(Resource.Layout.fragment_single_list_lookup,
                inflater,
                container,
                false);

            var recyclerView = view.FindViewById<MxpRecyclerView>(Resource.Id.recyclerList);
            var adapter = CreateAdapter();
            recyclerView.Adapter = adapter;

            _progressBar = view.FindViewById<ProgressBar>(Resource.Id.progress);
            // Gives the progress bar an indeterminate drawable built with an accelerate-decelerate
            // interpolator.
            _progressBar.IndeterminateDrawable = new MxpSmoothProgressDrawable.Builder(Activity)
                .Interpolator(new AccelerateDecelerateInterpolator()).Build();

            return view;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menuSearch:
                    ListLookupViewModel.SubmitSearchCommand.Execute();

                    return true;

                default:
                    return false;
            }
        }

        protected override void OnChangePresentation(IMxpPresentationHint hint)
        {
            OnContextMenuChange(hint);
            base.OnChangePresentation(hint);
        }

        private MxpRecyclerAdapter CreateAdapter()
        {
            return new ListLookupAdapter((IMvxAndroidBindingContext)BindingContext);
        }

        /// <summary>
        /// The search submit item shows while the lookup's context menu is Search. Before the menu exists there is
        /// nothing to change; the menu then follows the search state when it is created.
        /// </summary>
        private void OnContextMenuChange(IMxpPresentationHint hint)
        {
            if (hint is ListLookupContextMenuHint contextMenuHint && _menu != null)
            {
                _menu.SetItemVisible(Resource.Id.menuSearch, contextMenuHint.ContextMenu == ListLookupContextMenu.Search);
            }
        }

        private void CreateSearchViewMenu(IMenu menu)
        {
            _menu = menu;
            _searchItem = menu.FindItem(Resource.Id.searchAction);
            _searchView = (SearchView)_searchItem.ActionView;
            _searchView.SetOnQueryTextListener(this);

            _searchItem.SetOnActionExpandListener(this);

            if (ListLookupViewModel?.SearchOpen == true)
            {
                ExpandSearchAction();
            }
        }

        private void ExpandSearchAction()
        {
            _expandingSearchView = true;
            _searchItem.ExpandActionView();
            _expandingSearchView = false;

            var phrase = ListLookupViewModel.SearchPhrase;

            // A phrase is submitted only when there is one. With a saved phrase such as "valve",
            // the query is shown and submitted again through OnQueryTextSubmit, which still skips
            // empty text or a running search. With null, the box is just set empty and nothing is
            // submitted.
            _searchView.SetQuery(phrase, phrase != null);
        }
    }
}
