/*
 * Declares a disposable Java-peered pager that wraps an AndroidX ViewPager, listens for its page
 * changes, and maps page positions to registered fragment descriptors and to the current fragment.
 */
using System;
using AndroidX.ViewPager.Widget;
using Android.OS;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;
using System.Runtime.Versioning;

using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.Core.Views.Fragments
{
  public interface IMxpFragmentPager : ViewPager.IOnPageChangeListener, IJavaObject, IDisposable, IJavaPeerable
  {
    ViewPager ViewPager { get; }
    int CurrentItem { get; }
    IMxpFragmentInfo this[int position] { get; }
    IMxpFragment CurrentFragment { get; }

    IMxpFragmentInfo FindFragmentInfoByType(Type type);
    int IndexOf(IMxpFragmentInfo fragmentInfo);
    /// <summary>
    /// OnPause, OnResume and OnCreate carry the names of Android lifecycle callbacks, and OnCreate
    /// takes the saved-instance Bundle.
    /// </summary>
    void OnPause();
    void OnResume();
    void OnCreate(Bundle savedInstanceState);
    void RegisterFragment(IMxpFragmentInfo fragmentInfo);
    void RegisterFragments(IEnumerable<IMxpFragmentInfo> fragmentInfo);
    void SelectFragment(int position);
  }
}
