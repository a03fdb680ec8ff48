using System;
using Android.Runtime;

namespace VelnoVel.Mobile.Core.Views.Fragments
{
    /// <summary>
    /// A dialog that slides up from the bottom of the screen; bound to its view model like every MxpDialogFragment.
    /// </summary>
    public abstract class MxpBottomSheetDialogFragment : MxpDialogFragment
    {
        protected MxpBottomSheetDialogFragment()
        {
        }

        protected MxpBottomSheetDialogFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }
}
