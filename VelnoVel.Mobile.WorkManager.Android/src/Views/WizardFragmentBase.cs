using Android.OS;
using Android.Runtime;
using Android.Views;
using VelnoVel.Mobile.Core.Views.Fragments;

namespace VelnoVel.Mobile.WorkManager.Views
{
	public abstract class WizardFragmentBase : MxpWizardFragment
	{
		protected WizardFragmentBase()
		{
		}

		/// <summary>
		/// Used by the Xamarin runtime when wrapping an existing Java instance; without it,
		/// activation from a Java handle throws.
		/// </summary>
		protected WizardFragmentBase(System.IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>
		/// The wizard's layout and the ids of its buttons and pager in that layout, from the
		/// generated resource table.
		/// </summary>
		protected override int ButtonCompleteResourceId => Resource.Id.buttonComplete;

		protected override int ButtonNextResourceId => Resource.Id.buttonNext;

		protected override int ButtonPreviousResourceId => Resource.Id.buttonPrevious;

		protected override int? ViewPagerIndicatorResourceId => Resource.Id.wizardViewPagerIndicator;

		protected override int ViewPagerResourceId => Resource.Id.wizardViewPager;

		protected override int WizardResourceId => Resource.Layout.fragment_wizard;
	}
}
