/*
 * Declares a named, disposable manager that shows, closes and queries fragments by tag and layout
 * resource id, and pops or logs its fragment back stack.
 */
using System;
using AndroidX.Fragment.App;
using Android.OS;
using System.Runtime.Versioning;

using VelnoVel.Mobile.Core.Navigation;

namespace VelnoVel.Mobile.Core.Views.Fragments
{
  public interface IMxpFragmentManager : IDisposable
  {
    string Name { get; }

    string FindFragmentShowingAt(int layoutResId);
    bool IsFragmentShowing(string tag, int layoutResId);

    bool PopFragmentBackStack();

    void LogFragmentBackStack();

    void CloseFragment(string tag);

    /// <summary>
    /// When omitted, arguments and ft default to null and flags defaults to AddHistory.
    /// </summary>
    void ShowFragment(
      string tag,
      int layoutResId,
      Bundle arguments = null,
      FragmentTransaction ft = null,
      NavigationFlags flags = NavigationFlags.AddHistory);
  }
}
