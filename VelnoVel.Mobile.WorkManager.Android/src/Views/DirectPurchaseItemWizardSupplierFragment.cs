/*
 * Supplier step of the direct purchase item wizard, the second page name in
 * DirectPurchaseItemWizardFragment; the base view is replaced by its inflated bound layout.
 */
using Android.Runtime;
using Android.Views;

using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.WorkManager.Views
{
	[Register("velnovel.mobile.workmanager.views.DirectPurchaseItemWizardSupplierFragment")]
	public class DirectPurchaseItemWizardSupplierFragment : MxpWizardStepFragment
	{
		public DirectPurchaseItemWizardSupplierFragment()
		{
		}

		public DirectPurchaseItemWizardSupplierFragment(System.IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		public override string ViewModelTag
		{
			get { return "DirectPurchaseItemWizardSupplier"; }
		}

		public override View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			return BindingInflate(VelnoVel.Mobile.WorkManager.Resource.Layout.DirectPurchaseItemWizardSupplierFragment, inflater, container, false);
		}
	}
}
