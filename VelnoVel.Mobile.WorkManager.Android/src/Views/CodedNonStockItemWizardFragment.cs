/*
 * Hosts a five-step coded non-stock item wizard. The pager made by the base class is given the
 * step tags in order, and tags such as CodedNonStockItemWizardWarehouse equal the ViewModelTag of
 * the matching step fragment. The pager is kept in a field so its adapter can be detached when the
 * view is destroyed.
 */
using Android.OS;
using Android.Views;
using AndroidX.ViewPager.Widget;
using VelnoVel.Mobile.Core.Views.Fragments;

namespace VelnoVel.Mobile.WorkManager.Views
{
  [Android.Runtime.RegisterAttribute("velnovel.mobile.workmanager.views.CodedNonStockItemWizardFragment")]
  public class CodedNonStockItemWizardFragment : WizardFragmentBase
  {
    private IMxpFragmentPager _pager;
    public CodedNonStockItemWizardFragment() : base()
    {
    }

    public CodedNonStockItemWizardFragment(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    protected override IMxpFragmentPager CreateFragmentPager(ViewPager viewPager, Core.Controls.IMxpPageIndicator pageIndicator)
    {
      _pager = base.CreateFragmentPager(viewPager, pageIndicator);

      _pager.WithFragments(new string[]
      {
        "CodedNonStockItemWizardWarehouse",
        "CodedNonStockItemWizardCodedNonStockItem",
        "CodedNonStockItemWizardSupplier",
        "CodedNonStockItemWizardQuantityRequired",
        "CodedNonStockItemWizardItemCost"
      });

      return _pager;
    }

    public override void OnDestroyView()
    {
      // This needs CreateFragmentPager to have run first, because only that method sets _pager.
      _pager.ViewPager.Adapter = null;

      base.OnDestroyView();
    }
  }
}
