/*
 * Supplies the second step of the coded non-stock item wizard. Its ViewModelTag,
 * CodedNonStockItemWizardCodedNonStockItem, is the second tag the wizard pager receives, and its
 * view comes from view_step_coded_non_stock_item.
 */
using Android.OS;
using Android.Views;

namespace VelnoVel.Mobile.WorkManager.Views
{
  [Android.Runtime.RegisterAttribute("velnovel.mobile.workmanager.views.CodedNonStockItemWizardStockItemFragment")]
  public class CodedNonStockItemWizardStockItemFragment : VelnoVel.Mobile.Core.Views.MxpWizardStepFragment
  {
    public CodedNonStockItemWizardStockItemFragment() : base()
    {
    }

    public CodedNonStockItemWizardStockItemFragment(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    public override string ViewModelTag
    {
      get
      {
        // Changing this string breaks the match with the second name listed in
        // CodedNonStockItemWizardFragment.
        return "CodedNonStockItemWizardCodedNonStockItem";
      }
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      base.OnCreateView(inflater, container, savedInstanceState);

      return BindingInflate(Resource.Layout.view_step_coded_non_stock_item, inflater, container, false);
    }
  }
}
