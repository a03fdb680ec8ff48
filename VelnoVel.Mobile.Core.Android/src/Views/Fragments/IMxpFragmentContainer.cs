/*
 * Declares a container that exposes a navigation request, builds fragments from a fragment type
 * plus an Android Bundle of arguments, and accepts presentation hints.
 */
using System;
using Android.OS;
using Java.Interop;
using AndroidX.Fragment.App;
using System.Runtime.Versioning;

using VelnoVel.Mobile.Core.Navigation;

using VelnoVel.Mobile.Core.Views;

using VelnoVel.Mobile.Core.ViewModels;
namespace VelnoVel.Mobile.Core.Views.Fragments
{
  public interface IMxpFragmentContainer
  {
    NavigationRequest NavigationRequest { get; }

    IMxpFragment CreateFragment(Type fragmentType, Bundle arguments);

    void ChangePresentation(IMxpPresentationHint hint);
  }
}
