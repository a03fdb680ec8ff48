/*
 * Another sign-off wizard step: it inflates the feedback layout, and its ViewModelTag is
 * "SignOffFeedback".
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.WorkManager.Views
{
    [Register("velnovel.mobile.workmanager.views.SignOffFeedbackFragment")]
    public class SignOffFeedbackFragment : MxpWizardStepFragment
    {
        public SignOffFeedbackFragment()
        {
        }

        public SignOffFeedbackFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override string ViewModelTag => "SignOffFeedback";

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Only the binding-inflated layout below is returned; the base view is not used.
            base.OnCreateView(inflater, container, savedInstanceState);
            return BindingInflate(Resource.Layout.FragmentSignOffFeedback, inflater, container, false);
        }
    }
}
