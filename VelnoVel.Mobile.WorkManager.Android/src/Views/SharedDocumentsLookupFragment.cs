/*
 * Shows a shared-documents lookup screen with a search box in the toolbar. The expanded state and
 * the query are kept in the view model, so a new options menu reopens the search and restores its
 * text. Every text change triggers a document fetch. The query and expand listeners are removed on
 * pause and attached again on resume.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.Widget;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
    [Register("velnovel.mobile.workmanager.views.SharedDocumentsLookupFragment")]
    public class SharedDocumentsLookupFragment : MxpFragment, SearchView.IOnQueryTextListener, IMenuItemOnActionExpandListener
    {
        #region Private data

        /// <summary>
        /// Set only while the search item is expanded again, so the text change fired by expanding
        /// cannot overwrite the saved SearchText.
        /// </summary>
        private bool _expandingSearchView;
        private IMenuItem _searchItem;
        private SearchView _searchView;
        private ISharedDocumentsLookupViewModel SharedDocumentsLookupViewModel => ViewModel as ISharedDocumentsLookupViewModel;

        #endregion

        #region MxpFragment

        public SharedDocumentsLookupFragment()
        {
        }

        public SharedDocumentsLookupFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Without this flag, Android does not call OnCreateOptionsMenu, so the search view
            // would never be created.
            HasOptionsMenu = true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            inflater.Inflate(Resource.Menu.Browse, menu);
            CreateSearchViewMenu(menu);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = BindingInflate(Resource.Layout.FragmentSharedDocumentsLookup, inflater, container, false);
            SupportActionBar.Title = AppResources.PageTemplateLookup;
            return view;
        }

        public override void OnPause()
        {
            CloseSearchViewMenu();
            base.OnPause();
        }

        public override void OnResume()
        {
            base.OnResume();

            // _searchView stays null until the options menu has been created. Once it exists, this
            // restores the listeners that OnPause removed.
            if (_searchView != null)
            {
                _searchView.SetOnQueryTextListener(this);
                _searchItem.SetOnActionExpandListener(this);
            }
        }
        #endregion

        #region Private Methods

        private void CloseSearchViewMenu()
        {
            if (_searchView != null)
            {
                _searchView.SetOnQueryTextListener(null);
                _searchItem.SetOnActionExpandListener(null);
            }
        }

        /// <summary>
        /// Finds the search item in the inflated Browse menu and uses its action view as the
        /// SearchView.
        /// </summary>
        private void CreateSearchViewMenu(IMenu menu)
        {
            _searchItem = menu.FindItem(Resource.Id.Search);
            _searchView = (SearchView)_searchItem.ActionView;
            _searchView.SetOnQueryTextListener(this);
            _searchItem.SetOnActionExpandListener(this);

            // Reopens the search if the view model says it was open. Expanding the item clears the
            // query, which fires OnQueryTextChange, so the flag keeps that empty text from
            // replacing the stored SearchText.
            if (SharedDocumentsLookupViewModel?.SearchOpen ?? false)
            {
                _expandingSearchView = true;
                _searchItem.ExpandActionView();
                _expandingSearchView = false;
                var searchText = SharedDocumentsLookupViewModel.SearchText;
                // With stored text, true also submits the query, which runs a fetch; with null,
                // the query is only set.
                _searchView.SetQuery(searchText, searchText != null);
            }
        }

        #endregion

        #region IMenuItemOnActionExpandListener

        public bool OnMenuItemActionCollapse(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.Search)
            {
                // Collapsing clears the stored query and closes the search; returning true allows
                // the collapse.
                SharedDocumentsLookupViewModel.SearchText = string.Empty;
                SharedDocumentsLookupViewModel.SearchOpen = false;
                return true;
            }
            return false;
        }

        public bool OnMenuItemActionExpand(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.Search)
            {
                SharedDocumentsLookupViewModel.SearchOpen = true;
                return true;
            }
            return false;
        }

        #endregion
        #region IOnQueryTextListener

        /// <summary>
        /// Fetches on every change. While the item is being expanded the text is not stored, but a
        /// fetch still runs with the previous SearchText.
        /// </summary>
        public bool OnQueryTextChange(string newText)
        {
            if (!_expandingSearchView)
                SharedDocumentsLookupViewModel.SearchText = newText;
            SharedDocumentsLookupViewModel.FetchDocumentsCommand.Execute(null);
            return true;
        }

        public bool OnQueryTextSubmit(string query)
        {
            // An empty submit changes nothing; returning true marks the submit as handled by this
            // listener.
            if (!string.IsNullOrEmpty(query))
            {
                SharedDocumentsLookupViewModel.SearchText = query;
                SharedDocumentsLookupViewModel.FetchDocumentsCommand.Execute(null);
            }
            return true;
        }

        #endregion
    }
}
