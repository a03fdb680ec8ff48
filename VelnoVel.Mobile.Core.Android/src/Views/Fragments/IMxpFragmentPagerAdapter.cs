/*
 * Declares an icon page adapter that holds registered fragment descriptors, maps between them and
 * page positions, and returns the fragment at a given position.
 */
using System;
using AndroidX.Fragment.App;
using Android.Views;
using System.Collections.Generic;
using System.Runtime.Versioning;

using VelnoVel.Mobile.Core.Controls;

namespace VelnoVel.Mobile.Core.Views.Fragments
{
  public interface IMxpFragmentPagerAdapter : IMxpIconPageAdapter
  {
    IMxpFragmentInfo this[int position] { get; }

    IMxpFragmentInfo FindFragmentInfoByType(Type type);
    int IndexOf(IMxpFragmentInfo fragmentInfo);
    IMxpFragment FragmentAt(int position);
    void RegisterFragment(IMxpFragmentInfo fragmentInfo);
    void RegisterFragments(IEnumerable<IMxpFragmentInfo> fragmentInfo);
  }
}
