/*
 * Shows and edits a single user profile connection, with an options menu of logon, save, delete
 * and help items that each run the matching view model command. Logon, save and delete are shown
 * or hidden from the view model's ShowLogon, ShowSave and ShowDelete flags. The flags are applied
 * again whenever the menu is prepared, the fragment resumes or a presentation hint arrives. The
 * view model's ContextMenu state decides whether the fragment is in edit mode and what the back
 * button does. The last menu Android supplied is kept so visibility can be refreshed outside the
 * menu callbacks.
 */
using Android.Content;
using Android.OS;
using Android.Views;

using AndroidX.Core.App;
using AndroidX.Core.Content;

using MvvmCross.Binding.BindingContext;

using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.ViewModels;
using VelnoVel.Mobile.WorkManager.Resources;


using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.WorkManager.Views
{
	[Android.Runtime.Register("velnovel.mobile.workmanager.views.UserProfileConnectionFragment")]
	public class UserProfileConnectionFragment : MxpFragment
	{
		/// <summary>
		/// Latest menu from the create or prepare callbacks; it stays null until the first one, and
		/// until then ConfigureButtons does nothing.
		/// </summary>
		private IMenu _menu;

		public UserProfileConnectionFragment() { }
		/// <summary>
		/// Used by the Android runtime when it wraps an existing Java instance.
		/// </summary>
		public UserProfileConnectionFragment(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

		private UserProfileConnectionViewModel UserProfileConnectionViewModel
		{
			// Direct cast: it is null while no view model is attached and throws if the attached
			// one is of another type.
			get => (UserProfileConnectionViewModel)ViewModel;
		}

		#region Fragment lifecycle
		public override bool OnBackPressed()
		{
			// While editing, back discards the changes and returns true so the press is consumed;
			// in any other state false leaves it unhandled.
			if (UserProfileConnectionViewModel.ContextMenu == UserProfileConnectionContextMenu.EditActions)
			{
				UserProfileConnectionViewModel.DiscardChangesCommand.Execute(true);
				return true;
			}
			return false;
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// Without this Android does not call this fragment's options menu callbacks.
			HasOptionsMenu = true;
		}

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			base.OnCreateOptionsMenu(menu, inflater);

			_menu = menu;

			// Inflate first so the items exist before they are translated and hidden.
			inflater.Inflate(Resource.Menu.user_profile_connection_menu, menu);
			menu.TranslateItem(Resource.Id.action_logon, AppResources.ButtonLogon);
			menu.TranslateItem(Resource.Id.action_save, AppResources.ButtonSave);
			menu.TranslateItem(Resource.Id.action_delete, AppResources.ButtonDelete);
			menu.TranslateItem(Resource.Id.action_help, AppResources.ButtonHelp);

			// Applies the view model's flags at once, so items that are not allowed never appear.
			ConfigureButtons();
		}

		public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = this.BindingInflate(Resource.Layout.user_profile_connection_fragment, inflater, container, false);
			// Title comes from the view model when the view is built and is set again on leaving
			// edit mode.
			SetActionBarTitle();
			return view;
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.action_logon:
					{
						UserProfileConnectionViewModel.ShowUserProfileLoginCommand.Execute();
					}
					return true;
				case Resource.Id.action_save:
					{
						UserProfileConnectionViewModel.SaveUserProfileConnectionCommand.Execute();
					}
					return true;
				case Resource.Id.action_delete:
					{
						UserProfileConnectionViewModel.DeleteUserProfileConnectionCommand.Execute();
					}
					return true;
				case Resource.Id.action_help:
					{
						UserProfileConnectionViewModel.ShowHelpCommand.Execute();
					}
					return true;
			}
			// Ids not handled here go to the base class.
			return base.OnOptionsItemSelected(item);
		}
		public override void OnPrepareOptionsMenu(IMenu menu)
		{
			base.OnPrepareOptionsMenu(menu);

			// Android may hand over the menu again here, so the cached reference is refreshed
			// before visibility is set.
			_menu = menu;

			ConfigureButtons();
		}
		public override void OnResume()
		{
			base.OnResume();
			// Skipped when no view model is attached yet.
			if (UserProfileConnectionViewModel != null)
			{
				OnContextMenuChange();
			}
		}
		protected override void OnChangePresentation(IMxpPresentationHint hint)
		{
			// The fragment's own state is updated before the base class processes the hint.
			OnContextMenuChange();

			base.OnChangePresentation(hint);
		}
		#endregion
		private void ConfigureButtons()
		{
			if (_menu != null)
			{
				// Help is not toggled, so it keeps its inflated visibility.
				var canSave = UserProfileConnectionViewModel.ShowSave;
				var canDelete = UserProfileConnectionViewModel.ShowDelete;
				var canLogon = UserProfileConnectionViewModel.ShowLogon;

				_menu.SetItemVisible(Resource.Id.action_logon, canLogon);
				_menu.SetItemVisible(Resource.Id.action_save, canSave);
				_menu.SetItemVisible(Resource.Id.action_delete, canDelete);
			}
		}
		private void OnContextMenuChange()
		{
			// When this screen is the startup view, edit-mode switching is skipped and only the
			// buttons are refreshed.
			if (UserProfileConnectionViewModel.StartupViewValue != StartupView.UserProfileConnection)
			{
				if (UserProfileConnectionViewModel.ContextMenu == UserProfileConnectionContextMenu.EditActions)
				{
					this.EnterEditMode();
				}
				else
				{
					this.ExitEditMode();

					SetActionBarTitle();
				}
			}
			ConfigureButtons();
		}
		private void SetActionBarTitle()
		{
			SupportActionBar.Title = UserProfileConnectionViewModel.Title;
		}
	}
}
