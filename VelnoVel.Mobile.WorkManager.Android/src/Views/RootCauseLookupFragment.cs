/*
 * A list lookup for RootCauseItemViewModel rows in a RootCauseLookupContext; all its behaviour
 * comes from ListLookupFragment.
 */
using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
  [Android.Runtime.RegisterAttribute("velnovel.mobile.workmanager.views.RootCauseLookupFragment")]
  public class RootCauseLookupFragment : ListLookupFragment<RootCauseItemViewModel, RootCauseLookupContext>
  {
    public RootCauseLookupFragment() : base()
    { }
  }
}
