using Android.Views;
using AndroidX.AppCompat.App;

namespace VelnoVel.Mobile.Core.Views.Fragments
{
    /// <summary>
    /// Window settings of a dialog fragment's dialog (size, position, animation, dim, title); each returns the
    /// fragment so they chain. Without a dialog they do nothing.
    /// </summary>
    public static class DialogFragmentExtensions
    {
        /// <summary>
        /// The dialog's width as a fraction of the screen's; height is a layout value (-1 match, -2 wrap).
        /// </summary>
        public static AppCompatDialogFragment SetWidth(this AppCompatDialogFragment fragment, float widthFraction, int height = ViewGroup.LayoutParams.WrapContent)
        {
            var width = (int)(fragment.Resources.DisplayMetrics.WidthPixels * widthFraction);
            fragment.Dialog?.Window?.SetLayout(width, height);
            return fragment;
        }

        /// <summary>
        /// The dialog's height as a fraction of the screen's; width is a layout value (-1 match, -2 wrap).
        /// </summary>
        public static AppCompatDialogFragment SetHeight(this AppCompatDialogFragment fragment, float heightFraction, int width = ViewGroup.LayoutParams.WrapContent)
        {
            var height = (int)(fragment.Resources.DisplayMetrics.HeightPixels * heightFraction);
            fragment.Dialog?.Window?.SetLayout(width, height);
            return fragment;
        }

        public static AppCompatDialogFragment MatchParentHeight(this AppCompatDialogFragment fragment)
        {
            fragment.Dialog?.Window?.SetLayout(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent);
            return fragment;
        }

        public static AppCompatDialogFragment SetGravityTopRightEdge(this AppCompatDialogFragment fragment)
        {
            fragment.Dialog?.Window?.SetGravity(GravityFlags.Top | GravityFlags.Right);
            return fragment;
        }

        /// <summary>
        /// The window animations the dialog shows and hides with (an animation style resource).
        /// </summary>
        public static AppCompatDialogFragment Animate(this AppCompatDialogFragment fragment, int windowAnimationsResId)
        {
            fragment.Dialog?.Window?.SetWindowAnimations(windowAnimationsResId);
            return fragment;
        }

        /// <summary>
        /// Dims what is behind the dialog by the amount (0 none, 1 black).
        /// </summary>
        public static AppCompatDialogFragment DimBackground(this AppCompatDialogFragment fragment, float amount)
        {
            var window = fragment.Dialog?.Window;
            if (window != null)
            {
                window.AddFlags(WindowManagerFlags.DimBehind);
                window.Attributes.DimAmount = amount;
            }

            return fragment;
        }

        public static AppCompatDialogFragment SetTitle(this AppCompatDialogFragment fragment, string title)
        {
            fragment.Dialog?.SetTitle(title);
            return fragment;
        }
    }
}
