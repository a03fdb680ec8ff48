/*
 * Supplies the first step of the coded non-stock item wizard, matched by the tag
 * CodedNonStockItemWizardWarehouse and inflated from view_step_coded_non_stock_item_warehouse.
 */
using Android.OS;
using Android.Views;
using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.WorkManager.Views
{
  [Android.Runtime.RegisterAttribute("velnovel.mobile.workmanager.views.CodedNonStockItemWizardWarehouseFragment")]
  public class CodedNonStockItemWizardWarehouseFragment : VelnoVel.Mobile.Core.Views.MxpWizardStepFragment
  {
    public CodedNonStockItemWizardWarehouseFragment() : base()
    {
    }

    public CodedNonStockItemWizardWarehouseFragment(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    public override string ViewModelTag
    {
      get
      {
        // This must equal the first tag in CodedNonStockItemWizardFragment's step list.
        return "CodedNonStockItemWizardWarehouse";
      }
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      // base.OnCreateView still runs, but the view returned is the one from BindingInflate.
      base.OnCreateView(inflater, container, savedInstanceState);
      return BindingInflate(Resource.Layout.view_step_coded_non_stock_item_warehouse, inflater, container, false);
    }
  }
}
