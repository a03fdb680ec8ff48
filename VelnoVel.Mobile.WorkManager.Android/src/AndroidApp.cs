/*
 * Sets up the Android application object: on creation it builds an activity monitor, registers the
 * app bootstrapper with Mxp and attaches the monitor to activity lifecycle callbacks, so the
 * current top activity can be read through Activity. The configuration, low-memory and trim-memory
 * callbacks only call the base class and log through Mxp.Logger. A static section selects the
 * insights key and settings, and builds the crash-reporting platform on demand, caching it in
 * InsightsPlatform.
 */
using System;

using Android.App;
using Android.Runtime;

using MvvmCross;
using MvvmCross.Platforms.Android;

using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Logging;

namespace VelnoVel.Mobile.WorkManager
{
    [Application(Debuggable = false,
        Theme = "@style/Theme.WorkManager", Name = "velnovel.mobile.workmanager.AndroidApp")]
    public class AndroidApp : Application, IMxpActivityMonitor, IMvxAndroidCurrentTopActivity, IMxpActivityMonitorListener
    {
        private MxpActivityMonitor _activityMonitor;

        /// <summary>
        /// Xamarin.Android needs this handle constructor so the runtime can create the managed
        /// wrapper for the Java-side Application instance.
        /// </summary>
        protected AndroidApp(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        /// <summary>
        /// Reads from the monitor, so it works only after OnCreate has assigned _activityMonitor;
        /// before that the access throws a NullReferenceException.
        /// </summary>
        public Activity Activity => _activityMonitor.Activity;

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            Mxp.Logger.Warn("MxpLifecycle: Configuration Changed. Orientation={0},ScreenHeight={1}dp;ScreenWidth={2}dp",
                newConfig.Orientation, newConfig.ScreenHeightDp, newConfig.ScreenWidthDp);
        }

        public override void OnCreate()
        {
            base.OnCreate();

            // The monitor must exist before it is passed to RegisterActivityLifecycleCallbacks
            // below, which is why it is created first.
            _activityMonitor = new MxpActivityMonitor(this);

            Mxp.RegisterBootstrapper<AppBootstrapper>();
            RegisterActivityLifecycleCallbacks(_activityMonitor);
        }

        public override void OnLowMemory()
        {
            base.OnLowMemory();

            Mxp.Logger.Warn("MxpLifecyle: Low Memory warning received");
        }

        public override void OnTrimMemory(Android.Content.TrimMemory level)
        {
            base.OnTrimMemory(level);

            Mxp.Logger.Info("MxpLifecycle: TrimMemory Level={0}", level);
        }
        
        #region Insights Integration
        public static readonly string InsightsKey = InsightsRtm;
        public static readonly InsightsConfig InsightsSettings = InsightsConfig.CrashReporting;

        private const string InsightsDev = null;
        private const string InsightsAlpha = "<insights-alpha-key>";
        private const string InsightsBeta = "<insights-beta-key>";
        private const string InsightsRtm = "<insights-rtm-key>";

        public static IMxpInsightsPlatform InsightsPlatform { get; private set; }

        public void OnActivitySet(Activity activity)
        {
        }

        public static IMxpInsightsPlatform CreateInsightsPlatform(string appName)
        {
            Mxp.Logger.Info($"Mxp: Insights.Platform Configuration: Key={InsightsKey}, Settings={InsightsSettings}");

            // Starts from the null platform so the method never returns null; a null key keeps it,
            // and any other key replaces it with the Android platform, whose crash logs are
            // generated under appName.
            InsightsPlatform = new NullInsightsPlatform();
            if (InsightsKey != null)
            {
                InsightsPlatform = new AndroidInsightsPlatform(InsightsKey, InsightsSettings, new AndroidCrashLogGenerator(appName));
            }

            return InsightsPlatform;
        }
        #endregion
    }
}
