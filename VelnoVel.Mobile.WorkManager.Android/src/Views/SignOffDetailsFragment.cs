/*
 * One wizard step of the sign-off flow: it inflates the details layout, and its ViewModelTag is
 * "SignOffDetails".
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.WorkManager.Views
{
    [Register("velnovel.mobile.workmanager.views.SignOffDetailsFragment")]
    public class SignOffDetailsFragment : MxpWizardStepFragment
    {
        public SignOffDetailsFragment()
        {
        }

        public SignOffDetailsFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override string ViewModelTag => "SignOffDetails";

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base result is discarded; the bound view comes from BindingInflate.
            base.OnCreateView(inflater, container, savedInstanceState);
            return BindingInflate(Resource.Layout.FragmentSignOffDetails, inflater, container, false);
        }
    }
}
