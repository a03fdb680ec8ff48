/*
 * Contractor variant of the sign-off signature step. Setting IsClientSignature to false makes the
 * shared base inflate the contractor layout and image views and pass false to its sign and clear
 * commands.
 */
using Android.Runtime;

namespace VelnoVel.Mobile.WorkManager.Views
{
    [Register("velnovel.mobile.workmanager.views.SignOffContractorSignatureFragment")]
    public class SignOffContractorSignatureFragment : SignOffSignatureFragment
    {
        public SignOffContractorSignatureFragment()
        {
        }

        public SignOffContractorSignatureFragment(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override string ViewModelTag => "SignOffContractorSignature";

        protected override bool IsClientSignature => false;
    }
}
