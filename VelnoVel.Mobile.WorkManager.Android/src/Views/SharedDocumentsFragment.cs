/*
 * Lists shared documents and links a search action view in the options menu to the view model's
 * SearchText, SearchOpen and FetchDocumentsCommand. Expanding or collapsing the search item opens
 * or closes the search state. Typing or submitting updates the text and fetches again. When the
 * menu is rebuilt while search was open, the item is expanded again and the saved query restored.
 * Listeners are detached in OnPause and attached again in OnResume.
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
    [Register("velnovel.mobile.workmanager.views.SharedDocumentsFragment")]
    public class SharedDocumentsFragment : MxpFragment, SearchView.IOnQueryTextListener,
        IMenuItemOnActionExpandListener
    {
        /// <summary>
        /// True only while CreateSearchViewMenu expands the item, so text changes reported during
        /// that expansion do not overwrite the saved SearchText.
        /// </summary>
        private bool _expandingSearchView;
        private IMenuItem _searchItem;
        private SearchView _searchView;

        public SharedDocumentsFragment()
        {
        }

        public SharedDocumentsFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(
            javaReference, transfer)
        {
        }

        public bool OnMenuItemActionCollapse(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.action_search)
            {
                // Collapsing clears the query before closing the search state, so a rebuilt menu
                // does not reopen with the old text.
                SharedDocumentsViewModel.SearchText = string.Empty;
                SharedDocumentsViewModel.SearchOpen = false;
                return true;
            }

            return false;
        }

        public bool OnMenuItemActionExpand(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.action_search)
            {
                SharedDocumentsViewModel.SearchOpen = true;
                return true;
            }

            return false;
        }

        public bool OnQueryTextChange(string newText)
        {
            // During expansion the saved text is kept, but a fetch still runs.
            if (!_expandingSearchView)
            {
                SharedDocumentsViewModel.SearchText = newText;
            }

            SharedDocumentsViewModel.FetchDocumentsCommand.Execute();

            return true;
        }

        public bool OnQueryTextSubmit(string query)
        {
            // An empty submit changes nothing. A non-empty one saves the query and fetches.
            if (!string.IsNullOrEmpty(query))
            {
                SharedDocumentsViewModel.SearchText = query;
                SharedDocumentsViewModel.FetchDocumentsCommand.Execute();
            }

            return true;
        }

        private ISharedDocumentsViewModel SharedDocumentsViewModel => ViewModel as ISharedDocumentsViewModel;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Needed so that OnCreateOptionsMenu is called and the search item exists.
            HasOptionsMenu = true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            inflater.Inflate(Resource.Menu.shared_documents_menu, menu);
            CreateSearchViewMenu(menu);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = BindingInflate(Resource.Layout.shared_documents_fragment, inflater, container, false);
            SupportActionBar.Title = AppResources.PageSharedDocuments;
            return view;
        }

        public override void OnPause()
        {
            // Listeners are detached here and attached again when the fragment resumes.
            CloseSearchViewMenu();

            base.OnPause();
        }

        public override void OnResume()
        {
            base.OnResume();

            // _searchView is set only after the menu has been created, and _searchItem is set with
            // it, so both can be used safely once this check passes.
            if (_searchView != null)
            {
                _searchView.SetOnQueryTextListener(this);
                _searchItem.SetOnActionExpandListener(this);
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
            _searchItem = menu.FindItem(Resource.Id.action_search);
            _searchView = (SearchView) _searchItem.ActionView;

            _searchView.SetOnQueryTextListener(this);
            _searchItem.SetOnActionExpandListener(this);

            // Restores an open search: it expands the item and then sets the saved query,
            // submitting it only when it is not null.
            if (SharedDocumentsViewModel?.SearchOpen ?? false)
            {
                _expandingSearchView = true;
                _searchItem.ExpandActionView();
                _expandingSearchView = false;

                var query = SharedDocumentsViewModel.SearchText;

                _searchView.SetQuery(query, query != null);
            }
        }
    }
}
