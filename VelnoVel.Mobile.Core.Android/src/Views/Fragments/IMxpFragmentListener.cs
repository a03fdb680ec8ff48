/*
 * Declares callbacks around fragment creation, showing, closing and navigation. Both creation
 * callbacks receive an AndroidX FragmentTransaction, and the navigation callback returns
 * NavigationFlags for a request and its map entry.
 */
using AndroidX.Fragment.App;
using System.Runtime.Versioning;

using VelnoVel.Mobile.Core.Views;

using VelnoVel.Mobile.Core.Navigation;

namespace VelnoVel.Mobile.Core.Views.Fragments
{
  public interface IMxpFragmentListener
  {
    void OnFragmentCreateCompleting(
      IMxpFragmentInfo fragmentInfo,
      FragmentTransaction trx);

    void OnFragmentCreateStarting(
      IMxpFragmentInfo fragmentInfo,
      FragmentTransaction trx);

    void OnFragmentShowing(IMxpFragmentInfo fragmentInfo);

    void OnFragmentClosed(IMxpFragmentInfo fragmentInfo);

    NavigationFlags OnFragmentNavigating(
      IMxpFragmentInfo fragmentInfo,
      NavigationRequest request,
      NavigationMapEntry mapEntry);
  }
}
