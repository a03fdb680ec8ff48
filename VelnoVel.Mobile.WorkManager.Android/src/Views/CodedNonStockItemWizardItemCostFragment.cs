/*
 * Wizard step fragment for the item cost. It inflates its layout with bindings, gives a fixed tag
 * for its view model, and sets the layout's Edit field to take localized decimal numbers once the
 * view exists.
 */
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.WorkManager.Views
{
  /// <summary>
  /// Item cost step, the last page of the coded non-stock wizard.
  /// </summary>
  [Android.Runtime.RegisterAttribute("velnovel.mobile.workmanager.views.CodedNonStockItemWizardItemCostFragment")]
  public class CodedNonStockItemWizardItemCostFragment : MxpWizardStepFragment
  {
    public CodedNonStockItemWizardItemCostFragment() : base()
    {
    }

    /// <summary>
    /// The runtime calls this to wrap an existing Java instance of this registered type.
    /// </summary>
    public CodedNonStockItemWizardItemCostFragment(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    public override string ViewModelTag
    {
      get
      {
        return "CodedNonStockItemWizardItemCost";
      }
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      // The base result is discarded, and BindingInflate supplies the returned view. With
      // attachToRoot false, the view is returned unattached and the fragment host adds it to the
      // container.
      base.OnCreateView(inflater, container, savedInstanceState);
      return BindingInflate(Resource.Layout.view_step_coded_non_stock_item_item_cost, inflater, container, false);
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
      base.OnViewCreated(view, savedInstanceState);
      // The layout needs a view with the id Edit; without one, FindViewById returns null.
      var editable = view.FindViewById<EditText>(Resource.Id.Edit);
      // A cost has decimals, entered with digits in the local format.
      editable.LocalizeDigits(InputTypes.ClassNumber | InputTypes.NumberFlagDecimal);
    }
  }
}
