// Stand-in for AndroidX.AppCompat (Android host): ActionBarDrawerToggle, the hamburger/Up button that opens the drawer.
using System;
using Android.App;
using Android.Views;

namespace AndroidX.AppCompat.App
{
    public class ActionBarDrawerToggle : Java.Lang.Object, AndroidX.DrawerLayout.Widget.DrawerLayout.IDrawerListener
    {
        private readonly AndroidX.DrawerLayout.Widget.DrawerLayout _drawer;
        private readonly AndroidX.AppCompat.Widget.Toolbar _toolbar;

        public ActionBarDrawerToggle(Activity activity, AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout, int openDrawerContentDescRes, int closeDrawerContentDescRes)
            : this(activity, drawerLayout, null, openDrawerContentDescRes, closeDrawerContentDescRes)
        {
        }

        public ActionBarDrawerToggle(Activity activity, AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout, AndroidX.AppCompat.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            _drawer = drawerLayout;
            _toolbar = toolbar;
            if (toolbar != null)
                toolbar.NavigationClick += (s, e) =>
                {
                    if (DrawerIndicatorEnabled)
                        Toggle();
                    else
                        ToolbarNavigationClickListener?.OnClick(toolbar);
                };
        }

        /// <summary>True: the button opens the drawer; false: it is an Up button (ToolbarNavigationClickListener).</summary>
        public bool DrawerIndicatorEnabled { get; set; } = true;

        public bool DrawerSlideAnimationEnabled { get; set; } = true;

        public View.IOnClickListener ToolbarNavigationClickListener { get; set; }

        /// <summary>
        /// Empty here, like the four drawer callbacks below; in AppCompat these keep the drawer
        /// indicator icon in step with the drawer.
        /// </summary>
        public void SyncState()
        {
        }

        /// <summary>The Up/Home item: with the indicator enabled it toggles the drawer and is consumed.</summary>
        public bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item != null && item.ItemId == Android.Resource.Id.Home && DrawerIndicatorEnabled)
            {
                Toggle();
                return true;
            }

            return false;
        }

        public virtual void OnDrawerClosed(View drawerView)
        {
        }

        public virtual void OnDrawerOpened(View drawerView)
        {
        }

        public virtual void OnDrawerSlide(View drawerView, float slideOffset)
        {
        }

        public virtual void OnDrawerStateChanged(int newState)
        {
        }

        /// <summary>
        /// The lock mode is ignored here. AppCompat's toggle does not close a start drawer that is
        /// locked open, and does not open one that is locked closed.
        /// </summary>
        private void Toggle()
        {
            if (_drawer.IsDrawerVisible(AndroidX.Core.View.GravityCompat.Start))
                _drawer.CloseDrawer(AndroidX.Core.View.GravityCompat.Start);
            else
                _drawer.OpenDrawer(AndroidX.Core.View.GravityCompat.Start);
        }
    }
}
