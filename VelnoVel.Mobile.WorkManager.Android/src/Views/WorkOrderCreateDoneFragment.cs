/*
 * Provides the final step of the work-order creation wizard with a bound layout; its ViewModelTag
 * matches the last step name registered by WorkOrderCreateFragment.
 */
using Android.OS;
using Android.Views;
using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.WorkManager.Views
{
    [Android.Runtime.Register("velnovel.mobile.workmanager.views.WorkOrderCreateDoneFragment")]
    public class WorkOrderCreateDoneFragment : MxpWizardStepFragment
    {
        public WorkOrderCreateDoneFragment() : base() { }

        public WorkOrderCreateDoneFragment(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer) { }

        public override string ViewModelTag => "WorkOrderCreateDone";


        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base call's return value is not used; the layout inflated below is the
            // fragment's view.
            base.OnCreateView(inflater, container, savedInstanceState);

            return BindingInflate(Resource.Layout.fragment_work_order_created_done, inflater, container, false);
        }
    }
}
