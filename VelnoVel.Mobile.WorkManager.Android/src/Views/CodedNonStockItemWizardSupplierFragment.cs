/*
 * Supplier step of the coded non-stock item wizard: it inflates its bound layout under a fixed
 * view-model tag. The base view is created and then discarded in favour of that layout.
 */
using Android.Runtime;
using Android.Views;

using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.WorkManager.Views
{
	[Register("velnovel.mobile.workmanager.views.CodedNonStockItemWizardSupplierFragment")]
	public class CodedNonStockItemWizardSupplierFragment : MxpWizardStepFragment
	{
		public CodedNonStockItemWizardSupplierFragment()
		{
		}

		public CodedNonStockItemWizardSupplierFragment(System.IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		public override string ViewModelTag
		{
			get { return "CodedNonStockItemWizardSupplier"; }
		}

		public override View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			// attachToRoot false leaves attaching to the container, as fragments require.
			return BindingInflate(VelnoVel.Mobile.WorkManager.Resource.Layout.CodedNonStockItemWizardSupplierFragment, inflater, container, false);
		}
	}
}
