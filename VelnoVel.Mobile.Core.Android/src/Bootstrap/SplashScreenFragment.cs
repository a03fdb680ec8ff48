/*
 * Builds the splash screen in code as a vertical stack of name, version and progress bar, all
 * taken from the fragment arguments set in NewInstance. UpdateProgress may run before or after the
 * view exists, because the last value is kept and applied when the bar is created.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using VelnoVel.Mobile.Core.Views.Fragments;

namespace VelnoVel.Mobile.Core.Bootstrap
{
    /// <summary>
    /// The splash screen shown while the app loads: the app's name and version and, if asked for, the loading progress.
    /// </summary>
    [Register("velnovel.mobile.core.bootstrap.SplashScreenFragment")]
    public class SplashScreenFragment : Fragment
    {
        private const string ArgShowProgress = "__ShowProgress";
        private const string ArgAppName = "__AppName";
        private const string ArgAppVersion = "__AppVersion";

        private ProgressBar _progressBar;
        /// <summary>
        /// Last progress reported, applied to the bar when OnCreateView builds it; 0 until the
        /// first update.
        /// </summary>
        private int _progress;

        public SplashScreenFragment()
        {
        }

        protected SplashScreenFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public static SplashScreenFragment NewInstance(FragmentActivity activity, bool showProgress, string appName, string appVersion)
        {
            // The values go into the argument bundle rather than fields, so a fragment that
            // Android recreates gets them back.
            var arguments = new Bundle();
            arguments.PutBoolean(ArgShowProgress, showProgress);
            arguments.PutString(ArgAppName, appName);
            arguments.PutString(ArgAppVersion, appVersion);
            return activity.NewFragment<SplashScreenFragment>(arguments);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var context = inflater.Context;
            var layout = new LinearLayout(context) { Orientation = Orientation.Vertical };
            layout.AddView(new TextView(context) { Text = Arguments?.GetString(ArgAppName) });
            layout.AddView(new TextView(context) { Text = Arguments?.GetString(ArgAppVersion) });
            _progressBar = new ProgressBar(context)
            {
                Max = 100,
                Progress = _progress,
                Visibility = Arguments?.GetBoolean(ArgShowProgress) == true ? ViewStates.Visible : ViewStates.Gone
            };
            layout.AddView(_progressBar);
            return layout;
        }

        public void UpdateProgress(int value)
        {
            _progress = value;
            // Before OnCreateView the bar is still null, and the value waits in _progress.
            if (_progressBar != null)
                _progressBar.Progress = value;
        }
    }
}
