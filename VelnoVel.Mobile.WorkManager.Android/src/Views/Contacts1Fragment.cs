/*
 * Shows a bottom sheet dialog whose content is inflated with data binding and bound to the view
 * model registered under the tag Contacts1.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.Core.Views.Fragments;

namespace VelnoVel.Mobile.WorkManager.Views
{
    [Register("velnovel.mobile.workmanager.views.Contacts1Fragment")]
    public class Contacts1Fragment : MxpBottomSheetDialogFragment
    {
        public Contacts1Fragment()
        {
        }

        /// <summary>
        /// Used by the Android runtime to wrap an existing Java instance; the handle and its
        /// ownership pass straight to the base class.
        /// </summary>
        public Contacts1Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(
            javaReference, transfer)
        {
        }

        public override string ViewModelTag => "Contacts1";

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return BindingInflate(Resource.Layout.contacts1_fragment, inflater, container, false);
        }
    }
}
