/*
 * Shows a staff list for assignment, with a search action in the options menu whose state lives in
 * the view model. Expanding or collapsing the action sets SearchOpen, and typing or submitting
 * stores SearchText and runs RefreshStaffMembersCommand. Creating the menu attaches the fragment
 * as listener to both the search view and its menu item, and re-expands search if the view model
 * says it was open. Pause detaches these listeners and resume attaches them again.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.Widget;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;
using Java.Interop;

namespace VelnoVel.Mobile.WorkManager.Views
{
    /// <summary>
    /// A stable Java name lets the fragment be restored by class name.
    /// </summary>
    [Register("velnovel.mobile.workmanager.views.LabourStaffLookupFragment")]
    public class LabourStaffLookupFragment : MxpFragment, SearchView.IOnQueryTextListener, IMenuItemOnActionExpandListener
    {
        /// <summary>
        /// True only around the ExpandActionView call in CreateSearchViewMenu; while set, text
        /// changes leave SearchText unchanged.
        /// </summary>
        private bool _expandingSearchView;
        /// <summary>
        /// Both fields are set together in CreateSearchViewMenu and stay null until the options
        /// menu has been created.
        /// </summary>
        private IMenuItem _searchItem;
        private SearchView _searchView;

        public LabourStaffLookupFragment()
        {
        }

        public LabourStaffLookupFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Collapsing clears the text before closing search, so the list is unfiltered when search
        /// is reopened.
        /// </summary>
        public bool OnMenuItemActionCollapse(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.searchAction)
            {
                // Empty rather than null means a later restore calls SetQuery with submit true,
                // which OnQueryTextSubmit ignores because the query is empty.
                LabourStaffLookupViewModel.SearchText = string.Empty;
                LabourStaffLookupViewModel.SearchOpen = false;

                return true;
            }

            return false;
        }

        public bool OnMenuItemActionExpand(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.searchAction)
            {
                // Stored so that CreateSearchViewMenu re-expands the search action when the menu
                // is rebuilt.
                LabourStaffLookupViewModel.SearchOpen = true;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Refreshes even while the view is being expanded from code; only storing the text is
        /// skipped then.
        /// </summary>
        public bool OnQueryTextChange(string newText)
        {
            if (!_expandingSearchView)
            {
                LabourStaffLookupViewModel.SearchText = newText;
            }

            // The refresh sits outside the flag check, so it uses whatever SearchText already
            // holds.
            LabourStaffLookupViewModel.RefreshStaffMembersCommand.Execute();

            return true;
        }

        public bool OnQueryTextSubmit(string query)
        {
            // A null or empty submit changes nothing and leaves the list as the last text change
            // refreshed it.
            if (!string.IsNullOrEmpty(query))
            {
                LabourStaffLookupViewModel.SearchText = query;

                LabourStaffLookupViewModel.RefreshStaffMembersCommand.Execute();
            }

            return true;
        }

        /// <summary>
        /// Null when the bound view model lacks this interface; only CreateSearchViewMenu guards
        /// against that, and the other callbacks use it directly.
        /// </summary>
        private ILabourStaffLookupViewModel LabourStaffLookupViewModel =>
            ViewModel as ILabourStaffLookupViewModel;

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            this.SetHomeAsUpIndicator(AppResources.LabelAssignStaffMember);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            HasOptionsMenu = true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            // Inflation must come first, because CreateSearchViewMenu finds the search item in
            // this menu.
            inflater.Inflate(Resource.Menu.labour_staff_list_menu, menu);

            CreateSearchViewMenu(menu);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = BindingInflate(Resource.Layout.fragment_single_list,
                inflater,
                container,
                false);

            return view;
        }

        /// <summary>
        /// Listeners are detached on pause so callbacks from a view that is being torn down do not
        /// reach the view model.
        /// </summary>
        public override void OnPause()
        {
            CloseSearchViewMenu();
            base.OnPause();
        }

        public override void OnResume()
        {
            base.OnResume();

            // Before the menu has been created there is nothing to reattach; CreateSearchViewMenu
            // attaches the listeners itself.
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
                // Passing null removes the fragment as listener until OnResume sets it again.
                _searchView.SetOnQueryTextListener(null);
                _searchItem.SetOnActionExpandListener(null);
            }
        }

        private void CreateSearchViewMenu(IMenu menu)
        {
            _searchItem = menu.FindItem(Resource.Id.searchAction);
            _searchView = (SearchView)_searchItem.ActionView;
            _searchView.SetOnQueryTextListener(this);

            _searchItem.SetOnActionExpandListener(this);

            // Restores an open search. The flag keeps the expand callback from clearing the stored
            // text.
            if (LabourStaffLookupViewModel?.SearchOpen == true)
            {
                _expandingSearchView = true;
                _searchItem.ExpandActionView();
                _expandingSearchView = false;

                string phrase = LabourStaffLookupViewModel.SearchText;

                // For example, a stored "smith" fills the box and submits, so OnQueryTextSubmit
                // refreshes with "smith"; a null phrase is set without submitting.
                _searchView.SetQuery(phrase, phrase != null);
            }
        }
    }
}
