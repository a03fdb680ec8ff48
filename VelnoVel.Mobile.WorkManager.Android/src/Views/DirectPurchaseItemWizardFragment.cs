/*
 * Hosts the direct purchase item wizard: it takes the base pager, registers four step names in
 * order and keeps the pager so OnDestroyView can detach the adapter.
 */
using Android.Runtime;

using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Views.Fragments;
using ViewPagerWidget = AndroidX.ViewPager.Widget.ViewPager;

namespace VelnoVel.Mobile.WorkManager.Views
{
	[Register("velnovel.mobile.workmanager.views.DirectPurchaseItemWizardFragment")]
	public class DirectPurchaseItemWizardFragment : WizardFragmentBase
	{
		public DirectPurchaseItemWizardFragment()
		{
		}

		public DirectPurchaseItemWizardFragment(System.IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		protected override IMxpFragmentPager CreateFragmentPager(ViewPagerWidget viewPager, IMxpPageIndicator pageIndicator)
		{
			_pager = base.CreateFragmentPager(viewPager, pageIndicator);
			// Description and supplier names match the tags of their step fragments.
			_pager.WithFragments(new[] { "DirectPurchaseItemWizardDescription",
				"DirectPurchaseItemWizardSupplier",
				"DirectPurchaseItemWizardQuantityRequired",
				"DirectPurchaseItemWizardItemCost" });
			return _pager;
		}

		public override void OnDestroyView()
		{
			// Detaches the adapter before base teardown; _pager is set when the base creates the
			// pager.
			_pager.ViewPager.Adapter = null;

			base.OnDestroyView();
		}

		private IMxpFragmentPager _pager;
	}
}
