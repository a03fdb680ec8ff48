/*
 * Supplies the first step of the stock item wizard, matched by the tag StockItemWizardWarehouse
 * and inflated from view_step_stock_item_warehouse.
 */
using Android.OS;
using Android.Views;
using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.WorkManager.Views
{
  [Android.Runtime.RegisterAttribute("velnovel.mobile.workmanager.views.StockItemWizardWarehouseFragment")]
  public class StockItemWizardWarehouseFragment : VelnoVel.Mobile.Core.Views.MxpWizardStepFragment
  {
    public StockItemWizardWarehouseFragment() : base()
    {
    }

    public StockItemWizardWarehouseFragment(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    public override string ViewModelTag
    {
      get
      {
        // This must equal the first name in StockItemWizardFragment's step list.
        return "StockItemWizardWarehouse";
      }
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      // base.OnCreateView runs, though the view it returns is replaced by the step layout.
      base.OnCreateView(inflater, container, savedInstanceState);
      return BindingInflate(Resource.Layout.view_step_stock_item_warehouse, inflater, container, false);
    }
  }
}
