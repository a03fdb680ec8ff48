/*
 * A list lookup for SupplierItemViewModel rows in a SupplierLookupContext; everything else comes
 * from ListLookupFragment.
 */
using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
  [Android.Runtime.RegisterAttribute("velnovel.mobile.workmanager.views.SupplierLookupFragment")]
  public class SupplierLookupFragment : ListLookupFragment<SupplierItemViewModel, SupplierLookupContext>
  {
    public SupplierLookupFragment() : base()
    {
    }
  }
}
