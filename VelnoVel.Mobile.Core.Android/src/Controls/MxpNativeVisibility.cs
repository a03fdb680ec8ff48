/*
 * Maps MvvmCross visibility to Android ViewStates, returned as object; every value other than
 * Visible becomes Gone, so Invisible is never produced.
 */
namespace VelnoVel.Mobile.Core.Controls
{
    using Android.Views;
    using MvvmCross.UI;

    public class MxpNativeVisibility : IMxpNativeVisibility
    {
        public object ToNative(MvxVisibility visibility)
        {
            return visibility == MvxVisibility.Visible ? ViewStates.Visible : ViewStates.Gone;
        }

        public object ToInverseNative(MvxVisibility visibility)
        {
            // Inverse properties makes sense only when toggling visibility!
            return ToNative(visibility.Inverse());
        }
    }
}
