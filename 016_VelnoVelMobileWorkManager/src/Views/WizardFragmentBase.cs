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
		/// These integers are generated resource IDs, valid only for the current build's resource
		/// table; they change when resources are regenerated.
		/// </summary>
		protected override int ButtonCompleteResourceId => 2131296397;

		protected override int ButtonNextResourceId => 2131296398;

		protected override int ButtonPreviousResourceId => 2131296399;

		protected override int? ViewPagerIndicatorResourceId => 2131296974;

		protected override int ViewPagerResourceId => 2131296973;

		protected override int WizardResourceId => 2131492969;
	}
}
