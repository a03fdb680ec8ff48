/*
 * Hosts the sign-off wizard. The pager gets one fragment for each step in the view model's wizard
 * steps, and its adapter is detached when the view is torn down.
 */
using System;
using AndroidX.ViewPager.Widget;
using Android.OS;
using Android.Runtime;
using VelnoVel.Mobile.WorkManager.ViewModels;
using System.Linq;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Views.Fragments;

namespace VelnoVel.Mobile.WorkManager.Views
{
    [Register("velnovel.mobile.workmanager.views.SignOffFragment")]
    public class SignOffFragment : WizardFragmentBase
    {
        public SignOffFragment()
        {
        }

        public SignOffFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        #region Private Data

        private IMxpFragmentPager _pager;

        #endregion

        #region WizardFragmentBase

        protected override IMxpFragmentPager CreateFragmentPager(ViewPager viewPager, IMxpPageIndicator pageIndicator)
        {
            ((MxpViewPager)viewPager).IsPagingSuspended = false;
            _pager = base.CreateFragmentPager(viewPager, pageIndicator);
            // Step navigation keys are passed in list order, and that order sets the page order.
            _pager.WithFragments(((SignOffViewModel)ViewModel).WizardSteps.WizardSteps.Select(s => s.NavigationKey).ToArray());
            return _pager;
        }

        public override void OnDestroyView()
        {
            // The adapter is cleared before the base teardown, so the ViewPager no longer holds
            // the step fragments once the view is gone.
            _pager.ViewPager.Adapter = null;
            base.OnDestroyView();
        }

        #endregion
    }
}
