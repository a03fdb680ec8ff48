/*
 * Supplies the second step of the stock item wizard, matched by the tag StockItemWizardStockItem
 * and inflated from view_step_stock_item.
 */
using Android.OS;
using Android.Views;

namespace VelnoVel.Mobile.WorkManager.Views
{
  [Android.Runtime.RegisterAttribute("velnovel.mobile.workmanager.views.StockItemWizardStockItemFragment")]
  public class StockItemWizardStockItemFragment : VelnoVel.Mobile.Core.Views.MxpWizardStepFragment
  {
    public StockItemWizardStockItemFragment() : base()
    {
    }

    public StockItemWizardStockItemFragment(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    public override string ViewModelTag
    {
      get
      {
        // This must stay equal to the second name StockItemWizardFragment passes to its pager.
        return "StockItemWizardStockItem";
      }
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      // The base still runs, but only the view from BindingInflate is returned.
      base.OnCreateView(inflater, container, savedInstanceState);
      return BindingInflate(Resource.Layout.view_step_stock_item, inflater, container, false);
    }
  }
}
