/*
 * Drawer support that an MxpActivity drives through its lifecycle. OnCreate finds the DrawerLayout
 * and NavigationView by id, builds an ActionBarDrawerToggle on the activity's toolbar and wires
 * the menu to the activity. Until the layout is found, the other members do nothing or report the
 * drawer as closed. IsDrawerIndicatorEnabled can be set before OnCreate; the stored value is
 * applied when the toggle is built.
 */
using Android.Content.Res;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using Google.Android.Material.Navigation;

namespace VelnoVel.Mobile.Core.Views
{
    /// <summary>
    /// An activity that hosts a navigation drawer: it handles the drawer's menu items and names them.
    /// </summary>
    public interface IMxpDrawerView
    {
        /// <summary>
        /// True when the item was handled; the value becomes the NavigationView event's Handled
        /// flag.
        /// </summary>
        bool DrawerItemSelected(int itemId);

        /// <summary>
        /// Called once per menu item in OnCreate; the result becomes that item's title.
        /// </summary>
        string GetDrawerItemTitle(int itemId);
    }

    /// <summary>
    /// The side drawer of an activity: a DrawerLayout with a NavigationView, toggled by the toolbar's drawer button.
    /// Items chosen in the drawer go to the activity (IMxpDrawerView).
    /// </summary>
    public class MxpNavigationDrawer : IMxpNavigationDrawer
    {
        private readonly int _drawerLayoutId;
        private readonly int _navigationViewId;
        private DrawerLayout _drawerLayout;
        private NavigationView _navigationView;
        private ActionBarDrawerToggle _drawerToggle;
        private bool _isDrawerIndicatorEnabled = true;

        public MxpNavigationDrawer(int drawerLayoutId, int navigationViewId)
        {
            _drawerLayoutId = drawerLayoutId;
            _navigationViewId = navigationViewId;
        }

        public bool IsDrawerIndicatorEnabled
        {
            get => _isDrawerIndicatorEnabled;
            set
            {
                _isDrawerIndicatorEnabled = value;
                if (_drawerToggle != null)
                    _drawerToggle.DrawerIndicatorEnabled = value;
            }
        }

        /// <summary>
        /// False before OnCreate, or when either view was not found.
        /// </summary>
        public bool IsDrawerOpen => _drawerLayout != null && _navigationView != null && _drawerLayout.IsDrawerOpen(_navigationView);

        public void CloseDrawer()
        {
            if (IsDrawerOpen)
                _drawerLayout.CloseDrawer(_navigationView);
        }

        public void OpenDrawer()
        {
            if (_drawerLayout != null && _navigationView != null)
                _drawerLayout.OpenDrawer(_navigationView);
        }

        public void LockDrawer()
        {
            // Locked closed, the drawer cannot be swiped open until UnlockDrawer.
            _drawerLayout?.SetDrawerLockMode(DrawerLayout.LockModeLockedClosed);
        }

        public void UnlockDrawer()
        {
            _drawerLayout?.SetDrawerLockMode(DrawerLayout.LockModeUnlocked);
        }

        public bool OnBackPressed()
        {
            if (!IsDrawerOpen)
                return false;
            // An open drawer is closed and the press consumed, so MxpActivity skips its own back
            // handling.
            CloseDrawer();
            return true;
        }

        public void OnChangePresentation(IMxpPresentationHint hint)
        {
        }

        public void OnConfigurationChanged(Configuration newConfig)
        {
            _drawerToggle?.SyncState();
        }

        public void OnCreate(MxpActivity drawerView, Bundle savedInstanceState)
        {
            _drawerLayout = drawerView.FindViewById<DrawerLayout>(_drawerLayoutId);
            _navigationView = drawerView.FindViewById<NavigationView>(_navigationViewId);
            // Without a DrawerLayout no toggle is built, so OnOptionsItemSelected stays false and
            // the toolbar button is left alone.
            if (_drawerLayout == null)
                return;

            // drawerView.Toolbar must already be set, which MxpActivity.OnCreate does before
            // calling this. The two zeros fill the open and close content-description string
            // resources.
            _drawerToggle = new ActionBarDrawerToggle(drawerView, _drawerLayout, drawerView.Toolbar, 0, 0)
            {
                DrawerIndicatorEnabled = _isDrawerIndicatorEnabled
            };
            _drawerLayout.AddDrawerListener(_drawerToggle);
            // With the drawer indicator off the toolbar button is Up.
            _drawerToggle.ToolbarNavigationClickListener = new UpClickListener(drawerView);

            // Both checks must pass; for an activity that is not an IMxpDrawerView the items are
            // neither titled nor handled.
            if (_navigationView != null && drawerView is IMxpDrawerView view)
            {
                // The items are named by the activity (the menu resource has no titles).
                for (var i = 0; i < _navigationView.Menu.Size(); i++)
                    _navigationView.Menu.GetItem(i).SetTitle(view.GetDrawerItemTitle(_navigationView.Menu.GetItem(i).ItemId));
                _navigationView.NavigationItemSelected += (sender, args) =>
                    args.Handled = view.DrawerItemSelected(args.MenuItem.ItemId);
            }
        }

        public bool OnOptionsItemSelected(IMenuItem item)
        {
            // With the indicator off the button means Up, so the toggle must not take it; false
            // lets MxpActivity treat Home as Up.
            return _drawerToggle != null && _isDrawerIndicatorEnabled && _drawerToggle.OnOptionsItemSelected(item);
        }

        public void OnPause()
        {
        }

        public void OnPostCreate(Bundle savedInstanceState)
        {
            _drawerToggle?.SyncState();
        }

        /// <summary>
        /// True while the drawer is open (the activity's own items are then of no use).
        /// </summary>
        public bool OnPrepareOptionsMenu(IMenu menu)
        {
            // The menu is not changed here, and MxpActivity ignores this return value.
            return IsDrawerOpen;
        }

        public void OnRestoreInstanceState(Bundle savedInstanceState)
        {
        }

        public void OnResume()
        {
        }

        public void OnSaveInstanceState(Bundle outState)
        {
        }

        /// <summary>
        /// Passes toolbar navigation clicks to the activity's NavigateUp, which runs
        /// OnNavigateUpOptionItemSelected.
        /// </summary>
        private sealed class UpClickListener : Java.Lang.Object, View.IOnClickListener
        {
            private readonly MxpActivity _activity;

            public UpClickListener(MxpActivity activity)
            {
                _activity = activity;
            }

            public void OnClick(View v) => _activity.NavigateUp();
        }
    }
}
