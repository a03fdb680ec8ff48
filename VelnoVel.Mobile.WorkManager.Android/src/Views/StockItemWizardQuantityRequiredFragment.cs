/*
 * Supplies the last step of the stock item wizard, matched by the tag
 * StockItemWizardQuantityRequired. Once its view exists, it sets the Edit field up for decimal
 * number entry.
 */
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.WorkManager.Views
{
  [Android.Runtime.RegisterAttribute("velnovel.mobile.workmanager.views.StockItemWizardQuantityRequiredFragment")]
  public class StockItemWizardQuantityRequiredFragment : VelnoVel.Mobile.Core.Views.MxpWizardStepFragment
  {
    public StockItemWizardQuantityRequiredFragment() : base()
    {
    }

    public StockItemWizardQuantityRequiredFragment(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    public override string ViewModelTag
    {
      get
      {
        return "StockItemWizardQuantityRequired";
      }
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      // base.OnCreateView still runs, but its view is dropped; this step's own layout is returned.
      base.OnCreateView(inflater, container, savedInstanceState);
      return BindingInflate(Resource.Layout.view_step_stock_item_quantity_required, inflater, container, false);
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
      base.OnViewCreated(view, savedInstanceState);
      // this.View already holds the view from OnCreateView here, and that layout must contain an
      // Edit view. The numeric class with the decimal flag asks for a number keyboard that accepts
      // a decimal point.
      var editable = this.View.FindViewById<EditText>(Resource.Id.Edit);
      editable.LocalizeDigits(InputTypes.ClassNumber | InputTypes.NumberFlagDecimal);
    }
  }
}
