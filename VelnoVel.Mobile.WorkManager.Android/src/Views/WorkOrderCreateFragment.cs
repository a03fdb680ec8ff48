/*
 * Hosts the work-order creation wizard as a pager of four named step fragments. It keeps the pager
 * built by the base class so that its adapter can be detached when the view is destroyed.
 */
using System;
using System.Threading.Tasks;
using Android.OS;
using AndroidX.ViewPager.Widget;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Hints;
using VelnoVel.Mobile.Core.Views.Fragments;

namespace VelnoVel.Mobile.WorkManager.Views
{
    [Android.Runtime.Register("velnovel.mobile.workmanager.views.WorkOrderCreateFragment")]
    public class WorkOrderCreateFragment : WizardFragmentBase
    {
        private IMxpFragmentPager _pager;

        public WorkOrderCreateFragment() : base() { }

        public WorkOrderCreateFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer) { }


        public override void OnDestroyView()
        {
            // _pager is assigned only in CreateFragmentPager, so that method must have run before
            // the view is destroyed.
            _pager.ViewPager.Adapter = null;

            base.OnDestroyView();
        }

        protected override IMxpFragmentPager CreateFragmentPager(ViewPager viewPager, IMxpPageIndicator pageIndicator)
        {
            _pager = base.CreateFragmentPager(viewPager, pageIndicator);

            // The order here is the step order: asset lookup, work required, attach photo, then
            // done.
            _pager.WithFragments(new[] { "AssetLookup", "WorkOrderCreateWorkRequired", "WorkOrderCreateAttachPhoto", "WorkOrderCreateDone" });

            return _pager;
        }

        public override async void OnFragmentShowing(IMxpFragmentInfo fragmentInfo)
        {
            base.OnFragmentShowing(fragmentInfo);

            await DoDelayToAllowSteppedToFragmentToDisplay();
        }

        private async Task DoDelayToAllowSteppedToFragmentToDisplay()
        {
            // Waits 400 ms without blocking the UI thread.
            await Task.Delay(400);
        }
    }
}
