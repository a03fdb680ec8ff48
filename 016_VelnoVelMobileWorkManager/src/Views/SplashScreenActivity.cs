using Android.App;

using VelnoVel.Mobile.Core.Bootstrap;

namespace VelnoVel.Mobile.WorkManager.Views
{
    /// <summary>
    /// Launcher activity: shows the splash screen while the bootstrapper loads the app, then the
    /// app start opens MainActivity. NoHistory keeps it off the back stack.
    /// </summary>
    [Activity(MainLauncher = true, NoHistory = true, Name = "velnovel.mobile.workmanager.views.SplashScreenActivity")]
    public class SplashScreenActivity : MxpSplashScreenActivity
    {
        public SplashScreenActivity()
            : base("Work Manager")
        {
        }
    }
}
