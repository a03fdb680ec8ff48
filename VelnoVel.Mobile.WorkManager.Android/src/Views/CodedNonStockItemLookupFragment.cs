/*
 * A list lookup typed to CodedNonStockItemItemViewModel rows and a CodedNonStockItemLookupContext;
 * all its behaviour comes from ListLookupFragment.
 */
using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
  [Android.Runtime.RegisterAttribute("velnovel.mobile.workmanager.views.CodedNonStockItemLookupFragment")]
  public class CodedNonStockItemLookupFragment : ListLookupFragment<CodedNonStockItemItemViewModel, CodedNonStockItemLookupContext>
  {
    public CodedNonStockItemLookupFragment() : base()
    {
    }
  }
}
