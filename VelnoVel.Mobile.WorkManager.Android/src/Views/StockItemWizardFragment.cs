/*
 * Hosts a three-step stock item wizard: warehouse, stock item, then quantity required. The pager
 * made by the base class is given the tags in that order, and each tag equals the ViewModelTag of
 * one step fragment. The pager is kept so OnDestroyView can detach its adapter.
 */
using Android.OS;
using AndroidX.ViewPager.Widget;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.WorkManager.ViewModels;
using System;

namespace VelnoVel.Mobile.WorkManager.Views
{
  [Android.Runtime.RegisterAttribute("velnovel.mobile.workmanager.views.StockItemWizardFragment")]
  public class StockItemWizardFragment : WizardFragmentBase
  {
    private IMxpFragmentPager _pager;
    public StockItemWizardFragment() : base()
    {
    }

    public StockItemWizardFragment(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    protected override IMxpFragmentPager CreateFragmentPager(ViewPager viewPager, IMxpPageIndicator pageIndicator)
    {
      _pager = base.CreateFragmentPager(viewPager, pageIndicator);

      _pager.WithFragments(new string[]
      {
        "StockItemWizardWarehouse",
        "StockItemWizardStockItem",
        "StockItemWizardQuantityRequired"
      });

      return _pager;
    }

    public override void OnDestroyView()
    {
      // This needs CreateFragmentPager to have run first, since only that method sets _pager.
      _pager.ViewPager.Adapter = null;

      base.OnDestroyView();
    }
  }
}
