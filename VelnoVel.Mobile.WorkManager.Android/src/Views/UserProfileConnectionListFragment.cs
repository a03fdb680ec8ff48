/*
 * Lists user profile connections, with an options menu item to add one and the Home button to
 * close. The view model's ContextMenu state, taken at activity creation and then from presentation
 * hints, controls a contextual action mode. EditActions starts one action mode, with edit and copy
 * items titled by the selected connection's name; Hide finishes it. Edit or copy runs its command
 * on the selected connection and ends the mode. Ending the mode in any way tells the view model to
 * hide its action menu. The last state is kept in a field because Android reads it back while it
 * builds the action mode.
 */
using Android.OS;
using Android.Views;

using AndroidX.Core.App;
using AndroidX.Core.Content;

using MvvmCross.Binding.BindingContext;

using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;


namespace VelnoVel.Mobile.WorkManager.Views
{
	[Android.Runtime.Register("velnovel.mobile.workmanager.views.UserProfileConnectionListFragment")]
	public class UserProfileConnectionListFragment : MxpFragment
		, Android.Views.ActionMode.ICallback
	{
		/// <summary>
		/// Current action mode, or null when none is open; checked so EditActions never starts a
		/// second one.
		/// </summary>
		private ActionMode _actionMode;
		/// <summary>
		/// Last context menu state received; null until the first change, and read by
		/// OnCreateActionMode to decide whether to inflate items.
		/// </summary>
		private UserProfileConnectionContextMenu? _contextMenu;

		public UserProfileConnectionListFragment() { }
		public UserProfileConnectionListFragment(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

		#region IActionModeCallback interface
		public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
		{
			if (item.ItemId == Resource.Id.action_edit)
			{
				MyViewModel.ViewUserProfileConnectionCommand.Execute(MyViewModel.SelectedUserProfileConnection);
				// Finish makes Android call OnDestroyActionMode, which clears the field and runs
				// HideActionMenuCommand.
				mode.Finish();
				return true;
			}
			if (item.ItemId == Resource.Id.action_copy)
			{
				MyViewModel.CopyUserProfileConnectionCommand.Execute(MyViewModel.SelectedUserProfileConnection);
				mode.Finish();
				return true;
			}
			return false;
		}
		public bool OnCreateActionMode(ActionMode mode, IMenu menu)
		{
			if (_contextMenu == UserProfileConnectionContextMenu.EditActions)
			{
				mode.MenuInflater.Inflate(Resource.Menu.user_profile_connection_list_contextual_menu, menu);
				menu.TranslateItem(Resource.Id.action_edit, AppResources.ButtonEdit);
				menu.TranslateItem(Resource.Id.action_copy, AppResources.ButtonCopy);

				// Needs a selected connection whenever EditActions is raised.
				mode.Title = MyViewModel.SelectedUserProfileConnection.Name;
			}
			// Returning true starts the mode even in a state where no items were inflated.
			return true;
		}

		public void OnDestroyActionMode(ActionMode mode)
		{
			// Cleared so that a later EditActions change opens a new mode.
			_actionMode = null;

			// Null-conditional because the mode can end after the view model is gone.
			MyViewModel?.HideActionMenuCommand.Execute();
		}
		public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
		{
			// False tells Android the menu was not changed after creation.
			return false;
		}
		#endregion

		private UserProfileConnectionListViewModel MyViewModel
		{
			get => (UserProfileConnectionListViewModel)ViewModel;
		}

		#region Fragment lifecycle
		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);

			if (MyViewModel != null)
			{
				// Applies the state the view model already holds, for example after the fragment
				// is recreated.
				OnContextMenuChange(MyViewModel.ContextMenu);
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

			inflater.Inflate(Resource.Menu.user_profile_connection_list_fragment_menu, menu);
			menu.TranslateItem(Resource.Id.action_add, AppResources.ButtonNewUserProfileConnection);
		}
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = this.BindingInflate(Resource.Layout.user_profile_connection_list_fragment, inflater, container, false);
			Activity.SetToolBarTitle(AppResources.UserProfileConnections);
			return view;
		}
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item.ItemId == Resource.Id.action_add)
			{
				MyViewModel.AddNewUserProfileConnectionCommand.Execute();
				return true;
			}
			if (item.ItemId == Android.Resource.Id.Home)
			{
				// Home closes the view model instead of passing the item on.
				ViewModel.Close();
				return true;
			}
			return base.OnOptionsItemSelected(item);
		}
		#endregion
		protected override void OnChangePresentation(IMxpPresentationHint hint)
		{
			// Context menu hints are consumed here; every other hint goes to the base class.
			if (hint is UserProfileConnectionContextMenuHint menuHint)
			{
				OnContextMenuChange(menuHint.ContextMenu);
				return;
			}

			base.OnChangePresentation(hint);
		}

		private void OnContextMenuChange(UserProfileConnectionContextMenu contextMenu)
		{
			_contextMenu = contextMenu;

			if (_contextMenu == UserProfileConnectionContextMenu.EditActions)
			{
				if (_actionMode == null)
				{
					// Android calls OnCreateActionMode from here, and it reads _contextMenu, so
					// the field must be set first.
					_actionMode = Activity.StartActionMode(this);
				}
			}
			else if (_contextMenu == UserProfileConnectionContextMenu.Hide)
			{
				if (_actionMode != null)
				{
					// Finish also triggers OnDestroyActionMode; any other state leaves an open
					// mode untouched.
					_actionMode.Finish();
					_actionMode = null;
				}
			}
		}
	}
}
