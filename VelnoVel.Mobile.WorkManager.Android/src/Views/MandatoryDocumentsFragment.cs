using System;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.Widget;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;
using Fragment = Android.App.Fragment;

namespace VelnoVel.Mobile.WorkManager.Views
{
	/// <summary>
	/// Represents a fragment that allows viewing mandatory documents.
	/// </summary>
	[Android.Runtime.Register("velnovel.mobile.workmanager.views.MandatoryDocumentsFragment")]
	public class MandatoryDocumentsFragment : MxpFragment, SearchView.IOnQueryTextListener,
		IMenuItemOnActionExpandListener
	{
		/// <summary>
		/// True only while the search item is expanded programmatically, so the query change
		/// callback this triggers cannot overwrite the stored search text.
		/// </summary>
		private bool _expandingSearchView;

		private IMenuItem _searchItem;

		private SearchView _searchView;

		/// <summary>
		/// Initializes a new instance of the <see cref="MandatoryDocumentsFragment"/> class.
		/// </summary>
		public MandatoryDocumentsFragment()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MandatoryDocumentsFragment"/>
		/// instance with the specified handle to the underlying Android instance.
		/// </summary>
		/// <param name="javaReference"></param>
		/// <param name="transfer"></param>
		public MandatoryDocumentsFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) :
			base(javaReference, transfer)
		{
		}

		/// <summary>
		/// Called when an expanded menu item has been collapsed.
		/// </summary>
		/// <param name="item">Item.</param>
		public bool OnMenuItemActionCollapse(IMenuItem item)
		{
			if (item.ItemId == Resource.Id.work_mandatory_documents_item_search)
			{
				// Collapsing clears the text and marks the search as closed, so it is not reopened
				// when the menu is rebuilt.
				MandatoryDocumentsViewModel.SearchText = string.Empty;

				MandatoryDocumentsViewModel.SearchOpen = false;

				return true;
			}
			return false;
		}

		/// <summary>
		/// Called when an expanded menu item has been expanded.
		/// </summary>
		/// <param name="item">Item.</param>
		public bool OnMenuItemActionExpand(IMenuItem item)
		{
			if (item.ItemId == Resource.Id.work_mandatory_documents_item_search)
			{
				// Recorded so CreateSearchViewMenu can expand the search again when the menu is
				// recreated.
				MandatoryDocumentsViewModel.SearchOpen = true;

				return true;
			}
			return false;
		}

		/// <summary>
		/// Called when the query text is changed by the user.
		/// </summary>
		/// <param name="newText">The new content of the query text field.</param>
		/// <returns>false if the SearchView should perform the default action of showing any  suggestions if available, true if the action was handled by the listener.</returns>
		public bool OnQueryTextChange(string newText)
		{
			// During programmatic expansion only the text update is skipped; the fetch still runs.
			if (!_expandingSearchView)
			{
				MandatoryDocumentsViewModel.SearchText = newText;
			}

			MandatoryDocumentsViewModel.FetchDocumentsCommand.Execute();

			return true;
		}

		/// <summary>
		/// Called when the user submits the query.
		/// </summary>
		/// <param name="query">The query text that is being submitted</param>
		/// <returns>false if the SearchView should perform the default action of showing any suggestions if available, true if the action was handled by the listener.</returns>
		public bool OnQueryTextSubmit(string query)
		{
			// Empty submissions are ignored, since clearing the text already refetches through
			// OnQueryTextChange.
			if (!string.IsNullOrEmpty(query))
			{
				MandatoryDocumentsViewModel.SearchText = query;
				MandatoryDocumentsViewModel.FetchDocumentsCommand.Execute();
			}

			return true;
		}

		/// <summary>
		/// Gets the mandatory documents view model.
		/// </summary>
		private IMandatoryDocumentsViewModel MandatoryDocumentsViewModel => ViewModel as IMandatoryDocumentsViewModel;

		/// <summary>
		/// Returns whether the platform's back button has been overriden or not.
		/// </summary>
		/// <returns>True if the platform's back button has been overriden, false otherwise.</returns>
		public override bool OnBackPressed()
		{
			// Back handling is left entirely to the view model.
			return MandatoryDocumentsViewModel.OnBackPressed();
		}

		/// <summary>
		/// Called to do initial creation of a fragment. 
		/// This is called after OnAttach(Activity) and before OnCreateView(LayoutInflater, ViewGroup, Bundle).
		/// </summary>
		/// <param name="savedInstanceState">Fragment saved instance state.</param>
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			HasOptionsMenu = true;
		}

		/// <summary>
		/// Initializes the contents of the Fragment host's standard options menu.
		/// <para>
		/// NOTE that this is an override.
		/// </para>
		/// </summary>
		/// <param name="menu">The options menu in which you place your items.</param>
		/// <param name="inflater">MenuInflater.</param>
		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			// Let the base class do its thing.
			// NOTE that the call must happen first.
			base.OnCreateOptionsMenu(menu, inflater);

			inflater.Inflate(Resource.Menu.work_mandatory_documents_menu, menu);

			CreateSearchViewMenu(menu);
		}

		/// <summary>
		/// Called to have the fragment instantiate its user interface view.
		/// </summary>
		/// <param name="inflater">The LayoutInflater object that can be used to inflate any views in the fragment,</param>
		/// <param name="container">This is the parent view that the fragment's UI should be attached to.</param>
		/// <param name="savedInstanceState">Fragment savedInstanceState</param>
		/// <returns>Return the View for the fragment's UI, or null.</returns>
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = BindingInflate(Resource.Layout.fragment_work_mandatory_documents, inflater, container, false);

			SupportActionBar.Title = AppResources.LabelWaiverDocuments;

			return view;
		}

		/// <summary>
		/// Called when the Fragment is no longer resumed.This is generally tied to Activity.OnPause of the containing Activity's lifecycle.
		/// <para>
		/// NOTE that this is an override.
		/// </para>
		/// </summary>
		public override void OnPause()
		{
			// Listeners are detached on pause so search callbacks stop reaching the fragment. They
			// are attached again on resume or when the options menu is recreated.
			CloseSearchViewMenu();
			base.OnPause();
		}

		public override void OnResume()
		{
			base.OnResume();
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
				// _searchItem is assigned together with _searchView, so it is set whenever
				// _searchView is.
				_searchItem.SetOnActionExpandListener(null);
			}
		}

		private void CreateSearchViewMenu(IMenu menu)
		{
			_searchItem = menu.FindItem(Resource.Id.work_mandatory_documents_item_search);
			_searchView = (SearchView) _searchItem.ActionView;

			_searchView.SetOnQueryTextListener(this);

			_searchItem.SetOnActionExpandListener(this);

			// Restores a search that was open before the menu was rebuilt.
			if (MandatoryDocumentsViewModel?.SearchOpen ?? false)
			{
				_expandingSearchView = true;
				_searchItem.ExpandActionView();
				_expandingSearchView = false;

				var searchText = MandatoryDocumentsViewModel.SearchText;
				// Submit is requested only when text exists. The resulting OnQueryTextSubmit then
				// fetches only for non-empty text.
				_searchView.SetQuery(searchText, searchText != null);
			}
		}
	}
}
