/*
 * Shows a user profile in a bound fragment whose edit behaviour applies only to an existing
 * profile, never while IsAddUserProfile is true. For an existing profile, the ContextMenu state
 * switches the toolbar between edit and normal styling; OnResume reapplies that state and hints
 * update it. In edit state the save action is visible and back discards changes. The help action
 * is present in every state.
 */
using Android.OS;
using Android.Views;
using VelnoVel.Mobile.Core.Hints;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
    [Android.Runtime.Register("velnovel.mobile.workmanager.views.UserProfileFragment")]
    public class UserProfileFragment : MxpFragment
    {
        public UserProfileFragment() : base() { }

        public UserProfileFragment(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer) { }

        /// <summary>
        /// Null when the bound view model does not implement IUserProfileViewModel; only OnResume
        /// checks for that before using it.
        /// </summary>
        protected IUserProfileViewModel UserProfileViewModel => ViewModel as IUserProfileViewModel;

        public override bool OnBackPressed()
        {
            // Example: while editing an existing profile, the press is consumed after discarding;
            // while adding a profile, it is reported unhandled even in edit state.
            if (!UserProfileViewModel.IsAddUserProfile && UserProfileViewModel.ContextMenu == UserProfileContextMenu.ShowUserProfileEditActions)
            {
                UserProfileViewModel.DiscardChangesCommand.Execute(true);
                return true;
            }

            return false;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            HasOptionsMenu = true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            inflater.Inflate(Resource.Menu.save_help_menu, menu);

            menu.TranslateItem(Resource.Id.save_action, AppResources.ButtonSave);
            menu.TranslateItem(Resource.Id.help_action, AppResources.ButtonHelp);

            // Uses the same condition as OnBackPressed, so save shows only where back would
            // discard.
            bool isVisible = !UserProfileViewModel.IsAddUserProfile && UserProfileViewModel.ContextMenu == UserProfileContextMenu.ShowUserProfileEditActions;
            menu.SetItemVisible(Resource.Id.save_action, isVisible);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = BindingInflate(Resource.Layout.fragment_user_profile, inflater, container, false);

            // The title is read when the view is created; ExitEditMode later restores the same
            // Title.
            SupportActionBar.Title = UserProfileViewModel.Title;

            return view;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.help_action:
                    {
                        UserProfileViewModel.ShowHelpCommand.Execute(null);
                        return true;
                    }
                case Resource.Id.save_action:
                    {
                        UserProfileViewModel.SaveUserProfileCommand.Execute(null);
                        return true;
                    }
            }
            return base.OnOptionsItemSelected(item);
        }

        public override void OnResume()
        {
            base.OnResume();

            if (UserProfileViewModel != null)
            {
                // Reapplies the stored state on every resume, so the toolbar matches it after
                // returning to this fragment.
                OnContextMenuChange(UserProfileViewModel.ContextMenu);
            }
        }

        protected override void OnChangePresentation(IMxpPresentationHint hint)
        {
            if (hint is UserProfileContextMenuHint contextHint)
            {
                OnContextMenuChange(contextHint.ContextMenu);
            }

            base.OnChangePresentation(hint);
        }

        private void OnContextMenuChange(UserProfileContextMenu contextMenu)
        {
            if (!UserProfileViewModel.IsAddUserProfile)
            {
                // The home button is shown for an existing profile in both states; for a new
                // profile the toolbar is left untouched here.
                Activity?.ShowToolBarHome(true);

                if (contextMenu == UserProfileContextMenu.ShowUserProfileEditActions)
                {
                    this.EnterEditMode();
                }
                else
                {
                    this.ExitEditMode(UserProfileViewModel.Title);
                }
            }
        }
    }
}
