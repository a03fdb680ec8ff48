using Android.App;
using Android.Content;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.WorkManager.Theme;

namespace VelnoVel.Mobile.WorkManager.Views
{
    public static class ViewExtensions
    {
        /// <summary>
        /// Applies edit-mode styling: dark primary colour and a back arrow (none without a support
        /// action bar), and has the options menu rebuilt for the edit actions.
        /// </summary>
        public static void EnterEditMode(this MxpFragment fragment, string title = null)
        {
            fragment.Activity?.InvalidateOptionsMenu();
            var actionBar = fragment.SupportActionBar;
            if (actionBar == null)
                return;

            actionBar.UpdateActionBar(title, AppTheme.ColorFromResource(Resource.Color.mxp_colorPrimaryDark), Resource.Drawable.abc_ic_ab_back_mtrl_am_alpha);
        }

        /// <summary>
        /// Restores the primary colour, hides the soft keyboard and has the options menu rebuilt; Activity must not be null, even
        /// when the action bar is missing.
        /// </summary>
        public static void ExitEditMode(this MxpFragment fragment, string title = null)
        {
            var actionBar = fragment.SupportActionBar;
            if (actionBar != null)
                actionBar.UpdateActionBar(title, AppTheme.ColorFromResource(Resource.Color.mxp_colorPrimary));

            fragment.Activity.HideSoftKeyboard();
            fragment.Activity.InvalidateOptionsMenu();
        }

        /// <summary>
        /// Despite the name, this returns the pixel size of a dimension resource, rounded by the
        /// platform, not a conversion of a raw dp value.
        /// </summary>
        public static int DpToPixels(this Context context, int dimenId)
        {
            return context.Resources.GetDimensionPixelSize(dimenId);
        }
    }
}
