/*
 * Direct purchase wizard step for the quantity required. It inflates its bound layout and answers
 * a fixed view model tag. After the view is created, it sets the Edit field to take decimal
 * numbers in local digits.
 */
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;

using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.WorkManager.Views
{
	[Register("velnovel.mobile.workmanager.views.DirectPurchaseItemWizardQuantityRequiredFragment")]
	public class DirectPurchaseItemWizardQuantityRequiredFragment : MxpWizardStepFragment
	{
		/// <summary>
		/// Parameterless constructor, for creating the fragment in code or by the framework.
		/// </summary>
		public DirectPurchaseItemWizardQuantityRequiredFragment()
		{
		}

		public DirectPurchaseItemWizardQuantityRequiredFragment(System.IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		public override string ViewModelTag
		{
			get { return "DirectPurchaseItemWizardQuantityRequired"; }
		}

		public override View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
		{
			// The base runs before inflation, and its returned view is not used; the bound layout
			// is what this method returns.
			base.OnCreateView(inflater, container, savedInstanceState);

			return BindingInflate(VelnoVel.Mobile.WorkManager.Resource.Layout.view_step_direct_purchase_item_quantity_required, inflater, container, false);
		}

		public override void OnViewCreated(View view, Android.OS.Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			// Quantities may be fractional, entered with digits in the local format.
			var editable = view.FindViewById<EditText>(VelnoVel.Mobile.WorkManager.Resource.Id.Edit);
			editable.LocalizeDigits(InputTypes.ClassNumber | InputTypes.NumberFlagDecimal);
		}
	}
}
