/*
 * Description step of the direct purchase item wizard; its tag equals the first page name
 * DirectPurchaseItemWizardFragment registers. The base view is created, then replaced by the
 * inflated bound layout.
 */
using Android.Runtime;
using Android.Views;

using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.WorkManager.Views
{
	[Register("velnovel.mobile.workmanager.views.DirectPurchaseItemWizardDescriptionFragment")]
	public class DirectPurchaseItemWizardDescriptionFragment : MxpWizardStepFragment
	{
		public DirectPurchaseItemWizardDescriptionFragment()
		{
		}

		public DirectPurchaseItemWizardDescriptionFragment(System.IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		public override string ViewModelTag
		{
			get { return "DirectPurchaseItemWizardDescription"; }
		}

		public override View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			return BindingInflate(VelnoVel.Mobile.WorkManager.Resource.Layout.DirectPurchaseItemWizardDescriptionFragment, inflater, container, false);
		}
	}
}
