using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace VelnoVel.Mobile.Core.Views.Fragments
{
    public static class MxpFragmentExtensions
    {
        /// <summary>
        /// Returns false when the view is missing. An Invisible or Gone view also counts as not
        /// visible.
        /// </summary>
        public static bool ContainsVisibleFragment(this MxpFragmentActivity activity, int layoutResId)
        {
            var element = activity.FindViewById(layoutResId);
            return element != null && element.Visibility == ViewStates.Visible;
        }

        public static void EnsureBindingContextIsSet(this IMxpFragment fragment, LayoutInflater inflater)
        {
            var f = (Fragment)fragment;
            // Creates the context once, with the fragment's current data context. Later calls only
            // swap the inflater holder and keep the existing bindings and data context.
            if (fragment.BindingContext == null)
                fragment.BindingContext = new MvxAndroidBindingContext(f.Activity, new MxpLayoutInflaterHolder(inflater), fragment.DataContext);
            else if (fragment.BindingContext is IMvxAndroidBindingContext)
                // Ensure binding context has a valid layout inflater.  When pressing the home button to exit the 
                // app and coming back via the notification we need this in OnCreateView.
                ((IMvxAndroidBindingContext)fragment.BindingContext).LayoutInflaterHolder = new MxpLayoutInflaterHolder(inflater);
        }

        /// <summary>
        /// Same as the inflater overload, but uses the activity's inflater. The bundle is not read,
        /// and the fragment must already be attached to an activity.
        /// </summary>
        public static void EnsureBindingContextIsSet(this IMxpFragment fragment, Bundle bundle)
        {
            var f = (Fragment)fragment;
            if (fragment.BindingContext == null)
                fragment.BindingContext = new MvxAndroidBindingContext(f.Activity, new MxpLayoutInflaterHolder(f.Activity.LayoutInflater), fragment.DataContext);
            else if (fragment.BindingContext is IMvxAndroidBindingContext)
                // Ensure binding context has a valid layout inflater.  When pressing the home button to exit the 
                // app and coming back via the notification we need this in OnCreateView.
                ((IMvxAndroidBindingContext)fragment.BindingContext).LayoutInflaterHolder = new MxpLayoutInflaterHolder(f.Activity.LayoutInflater);
        }

        public static void OnViewCreate(this IMxpFragment fragment, Bundle bundle)
        {
            fragment.LoadDataContext(bundle);
            fragment.EnsureBindingContextIsSet(bundle);
        }

        public static void OnViewDestroy(this IMxpFragment fragment)
        {
            // Only bindings are cleared. The view model stays so the view can be recreated around
            // it.
            fragment.BindingContext?.ClearAllBindings();
        }

        public static void OnViewDispose(this IMxpFragment fragment)
        {
            Mxp.Logger.Debug("Mxp: " + fragment.GetType().Name + " disposing");
            // The view model is disposed along with the fragment. A view model shared with another
            // fragment is disposed here too.
            fragment.ViewModel?.Dispose();
            fragment.BindingContext?.ClearAllBindings();
        }
    }
}
