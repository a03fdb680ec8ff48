/*
 * Supplies the quantity-required step of the coded non-stock item wizard, matched by the tag
 * CodedNonStockItemWizardQuantityRequired. Once its view exists, it sets the Edit field up for
 * decimal number entry.
 */
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.WorkManager.Views
{
  [Android.Runtime.RegisterAttribute("velnovel.mobile.workmanager.views.CodedNonStockItemWizardQuantityRequiredFragment")]
  public class CodedNonStockItemWizardQuantityRequiredFragment : MxpWizardStepFragment
  {
    public CodedNonStockItemWizardQuantityRequiredFragment() : base()
    {
    }

    public CodedNonStockItemWizardQuantityRequiredFragment(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    public override string ViewModelTag
    {
      get
      {
        return "CodedNonStockItemWizardQuantityRequired";
      }
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      // base.OnCreateView still runs, but its result is dropped; the view returned is the one
      // inflated from this step's own layout.
      base.OnCreateView(inflater, container, savedInstanceState);
      return BindingInflate(Resource.Layout.view_step_coded_non_stock_item_quantity_required, inflater, container, false);
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
      base.OnViewCreated(view, savedInstanceState);
      // The layout must contain a view with id Edit, or editable is null. The numeric class with
      // the decimal flag asks for a number keyboard that accepts a decimal point.
      var editable = view.FindViewById<EditText>(Resource.Id.Edit);
      editable.LocalizeDigits(InputTypes.ClassNumber | InputTypes.NumberFlagDecimal);
    }
  }
}
