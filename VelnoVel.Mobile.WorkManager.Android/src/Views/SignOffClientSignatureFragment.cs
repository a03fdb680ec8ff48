/*
 * Client variant of the sign-off signature step. Setting IsClientSignature to true makes the
 * shared base inflate the client layout and pass true to its sign and clear commands.
 */
using Android.Runtime;

namespace VelnoVel.Mobile.WorkManager.Views
{
    [Register("velnovel.mobile.workmanager.views.SignOffClientSignatureFragment")]
    public class SignOffClientSignatureFragment : SignOffSignatureFragment
    {
        public SignOffClientSignatureFragment()
        {
        }

        public SignOffClientSignatureFragment(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override string ViewModelTag => "SignOffClientSignature";

        protected override bool IsClientSignature => true;
    }
}
