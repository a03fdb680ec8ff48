/*
 * A list lookup for StockItemItemViewModel rows in a StockItemLookupContext, with all behaviour
 * inherited from ListLookupFragment.
 */
using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
  [Android.Runtime.RegisterAttribute("velnovel.mobile.workmanager.views.StockItemLookupFragment")]
  public class StockItemLookupFragment : ListLookupFragment<StockItemItemViewModel, StockItemLookupContext>
  {
    public StockItemLookupFragment() : base()
    {
    }
  }
}
