/*
 * Extends the view presenter so that fragment managers can be added and removed, and declares no
 * other members.
 */
using AndroidX.Fragment.App;
using System.Runtime.Versioning;

using VelnoVel.Mobile.Core.Views;

using VelnoVel.Mobile.Core.Navigation;

namespace VelnoVel.Mobile.Core.Views.Fragments
{
  public interface IMxpFragmentViewPresenter : IMxpViewPresenter
  {
    void AddFragmentManager(IMxpFragmentManager fragmentManager);

    void RemoveFragmentManager(IMxpFragmentManager fragmentManager);
  }
}
