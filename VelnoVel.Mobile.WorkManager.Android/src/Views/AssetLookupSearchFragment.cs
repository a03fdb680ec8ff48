/*
 * Drives an asset search list from a toolbar SearchView and passes typed text and search commands
 * to the bound IAssetLookupSearchViewModel. OnCreateOptionsMenu inflates the list menu, keeps the
 * menu, search item and search view in fields, and registers this fragment as their listener. From
 * then on, expanding or collapsing the search item toggles search mode and the submit item, and
 * typing either filters or stores a phrase for submitting. The view model's SearchOpen flag is the
 * shared state: when the menu is rebuilt with it set, the search item is re-expanded and the saved
 * phrase restored.
 */
using System;
using Android.Content;
using Android.Graphics;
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
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;
using SearchView = AndroidX.AppCompat.Widget.SearchView;

namespace VelnoVel.Mobile.WorkManager.Views
{
    [Register("velnovel.mobile.workmanager.views.AssetLookupSearchFragment")]
    public class AssetLookupSearchFragment : MxpFragment, SearchView.IOnQueryTextListener, IMenuItemOnActionExpandListener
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
        private IMenuItem _searchItem;
        private SearchView _searchView;

        public AssetLookupSearchFragment()
        {
        }

        public AssetLookupSearchFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public bool OnMenuItemActionCollapse(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.searchAction)
            {
                // Collapsing the search leaves search mode in the view model and hides the submit
                // item; any other item falls through with false.
                AssetLookupSearchViewModel.ExitSearchMode();
                _menu.SetItemVisible(Resource.Id.menuSearch, false);

                return true;
            }

            return false;
        }

        public bool OnMenuItemActionExpand(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.searchAction)
            {
                AssetLookupSearchViewModel.SearchOpen = true;
                _menu.SetItemVisible(Resource.Id.menuSearch, true);

                return true;
            }

            return false;
        }

        public bool OnQueryTextChange(string newText)
        {
            // Each change stores the phrase. Local filtering runs at once unless the view model
            // searches online only, in which case searching waits for a submit.
            if (!_expandingSearchView)
            {
                AssetLookupSearchViewModel.SearchPhrase = newText;

                if (!AssetLookupSearchViewModel.SearchOnlineOnly)
                {
                    AssetLookupSearchViewModel.FilterCommand.Execute();
                }
            }

            return true;
        }

        public bool OnQueryTextSubmit(string query)
        {
            // Empty queries, and submits while an online search is still busy, are ignored. True
            // is still returned, so the search view treats the submit as handled.
            if (!string.IsNullOrEmpty(query) && !AssetLookupSearchViewModel.OnlineSearchBusy)
            {
                AssetLookupSearchViewModel.SearchPhrase = query;

                AssetLookupSearchViewModel.SubmitSearchCommand.Execute();
            }

            return true;
        }

        public IAssetLookupSearchViewModel AssetLookupSearchViewModel => ViewModel as IAssetLookupSearchViewModel;

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // The title follows the search state: ButtonSearchList while search is open, otherwise
            // AssetLookupAssetsOnDevice.
            this.SetHomeAsUpIndicator(AssetLookupSearchViewModel?.SearchOpen == true
                ? AppResources.ButtonSearchList
                : AppResources.AssetLookupAssetsOnDevice);

            if (AssetLookupSearchViewModel != null)
            {
                // Replays the current context menu as a hint. This only has an effect if the
                // options menu already exists.
                OnContextMenuChange(new AssetLookupContextMenuHint(ViewModel,
                    AssetLookupSearchViewModel.ContextMenu));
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

            menu.TranslateItem(Resource.Id.searchAction,
                AssetLookupSearchViewModel?.SearchOpen == true
                    ? AppResources.ButtonSearchList
                    : AppResources.AssetLookupAssetsOnDevice);
        }

        public override View OnCreateView(
            LayoutInflater inflater,
            ViewGroup container,
            Bundle savedInstanceState)
        {
            var view = BindingInflate(Resource.Layout.fragment_single_list_asset_lookup_search,
                inflater,
                container,
                false);

            var recyclerView = view.FindViewById<MxpRecyclerView>(Resource.Id.recyclerList);
            var adapter = CreateAdapter();
            recyclerView.Adapter = adapter;

            return view;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menuSearch:
                    AssetLookupSearchViewModel.SubmitSearchCommand.Execute();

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
            var adapter = new AssetsLookupAdapter((IMvxAndroidBindingContext)BindingContext);

            return adapter;
        }

        /// <summary>
        /// The search submit item shows while the lookup's context menu is Search. Before the menu exists there is
        /// nothing to change; the menu then follows the search state when it is created.
        /// </summary>
        private void OnContextMenuChange(IMxpPresentationHint hint)
        {
            if (hint is AssetLookupContextMenuHint contextMenuHint && _menu != null)
            {
                _menu.SetItemVisible(Resource.Id.menuSearch, contextMenuHint.ContextMenu == AssetLookupContextMenu.Search);
            }
        }

        private void CreateSearchViewMenu(IMenu menu)
        {
            // Keeping the menu here is what lets the expand, collapse and context-menu handlers
            // change the submit item later.
            _menu = menu;
            _searchItem = menu.FindItem(Resource.Id.searchAction);
            _searchView = (SearchView)_searchItem.ActionView;
            _searchView.SetOnQueryTextListener(this);

            _searchItem.SetOnActionExpandListener(this);

            // If the view model still reports search as open, the newly built menu reopens it with
            // the saved phrase.
            if (AssetLookupSearchViewModel?.SearchOpen == true)
            {
                ExpandSearchAction();
            }
        }

        private void ExpandSearchAction()
        {
            _expandingSearchView = true;
            _searchItem.ExpandActionView();
            _expandingSearchView = false;

            var phrase = AssetLookupSearchViewModel.SearchPhrase;

            // A phrase is submitted only when there is one. With a saved phrase such as "pump",
            // the query is shown and submitted again through OnQueryTextSubmit, which still skips
            // empty text or a busy search. With null, the box is just set empty and nothing is
            // submitted.
            _searchView.SetQuery(phrase, phrase != null);
        }
    }
}
