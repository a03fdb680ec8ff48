// Stand-in for AndroidX.AppCompat (Android host): AppCompatActivity with its support action bar (a window title
// bar, or the Toolbar given to SetSupportActionBar).
using System;
using Android.OS;
using Android.Runtime;
using AndroidX.Fragment.App;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : FragmentActivity
    {
        private AppCompatDelegate _delegate;

        private ActionBar _actionBar;
        private bool _noTitle;

        public AppCompatActivity()
        {
        }

        protected AppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public AppCompatDelegate Delegate => _delegate ??= new ActivityDelegate(this);

        /// <summary>The action bar: the Toolbar set with SetSupportActionBar, else the window's own title bar (none with NoTitle).</summary>
        public ActionBar SupportActionBar => _actionBar ??= _noTitle ? null : new ActionBar(this, null);

        /// <summary>The Toolbar given to SetSupportActionBar (null if none).</summary>
        internal AndroidX.AppCompat.Widget.Toolbar SupportToolbar { get; private set; }

        public void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar)
        {
            SupportToolbar = toolbar;
            _actionBar = toolbar == null ? null : new ActionBar(this, toolbar);
            if (toolbar != null && Title != null && toolbar.Title == null)
                toolbar.Title = Title;
            InvalidateOptionsMenu();
        }

        public void SupportInvalidateOptionsMenu() => InvalidateOptionsMenu();

        public new bool RequestWindowFeature(Android.Views.WindowFeatures featureId)
        {
            if (featureId == Android.Views.WindowFeatures.NoTitle)
                _noTitle = true;
            return base.RequestWindowFeature(featureId);
        }

        public bool SupportRequestWindowFeature(int featureId) => RequestWindowFeature((Android.Views.WindowFeatures)featureId);

        /// <summary>
        /// Always false in this stub. AppCompat's version goes up to the parent activity named for
        /// this one and returns true when it can.
        /// </summary>
        public virtual bool OnSupportNavigateUp() => false;

        public override bool OnMenuItemSelected(Android.Views.IMenuItem item)
        {
            if (base.OnMenuItemSelected(item))
                return true;
            return item.ItemId == Android.Resource.Id.Home && _actionBar != null && _actionBar.HomeAsUp && OnSupportNavigateUp();
        }
    }

    /// <summary>AppCompatDelegate settings; an activity's Delegate is the instance that serves it.</summary>
    public abstract class AppCompatDelegate : Java.Lang.Object
    {
        internal AppCompatDelegate(AppCompatActivity activity)
        {
            Activity = activity;
        }

        internal AppCompatActivity Activity { get; }

        public ActionBar SupportActionBar => Activity.SupportActionBar;

        public const int ModeNightNo = 1;
        public const int ModeNightYes = 2;
        public const int ModeNightFollowSystem = -1;

        public static bool CompatVectorFromResourcesEnabled { get; set; }

        /// <summary>
        /// Setting this only stores the value here. AppCompat's default is its unspecified mode,
        /// not follow-system, and a new value is applied to running activities.
        /// </summary>
        public static int DefaultNightMode { get; set; } = ModeNightFollowSystem;
    }

    internal sealed class ActivityDelegate : AppCompatDelegate
    {
        internal ActivityDelegate(AppCompatActivity activity) : base(activity)
        {
        }
    }
}
