/*
 * Declares a navigation drawer that can be opened, closed, locked and unlocked and can toggle its
 * indicator. It also receives the activity's lifecycle, configuration, options-menu, back-press
 * and presentation-hint events.
 */
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Java.Interop;
using System.Runtime.Versioning;

using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.Core.Views
{
  public interface IMxpNavigationDrawer
  {
    bool IsDrawerIndicatorEnabled { get; set; }

    bool IsDrawerOpen { get; }

    void CloseDrawer();

    void LockDrawer();

    void UnlockDrawer();

    bool OnBackPressed();

    void OnChangePresentation(IMxpPresentationHint hint);

    void OnConfigurationChanged(Configuration newConfig);

    /// <summary>
    /// Takes an MxpActivity together with the saved-instance Bundle, which can be null on a first
    /// launch per Android's activity lifecycle.
    /// </summary>
    void OnCreate(MxpActivity drawerView, Bundle savedInstanceState);

    bool OnOptionsItemSelected(IMenuItem item);

    void OnPause();

    void OnPostCreate(Bundle savedInstanceState);

    bool OnPrepareOptionsMenu(IMenu menu);

    void OnRestoreInstanceState(Bundle savedInstanceState);

    void OnResume();

    void OnSaveInstanceState(Bundle outState);

    void OpenDrawer();
  }
}
