using Android.App;
using Android.Content;

using VelnoVel.Mobile.Core.Bootstrap;

namespace VelnoVel.Mobile.WorkManager.Views
{
    /// <summary>
    /// Launcher activity, also opened by the user activation link: shows the splash screen while the bootstrapper loads the app, then the
    /// app start opens MainActivity. NoHistory keeps it off the back stack.
    /// </summary>
    [Activity(MainLauncher = true, NoHistory = true, Name = "velnovel.mobile.workmanager.views.SplashScreenActivity")]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = Constants.AppLinks.DataScheme, DataHost = Constants.AppLinks.Activate)]
    public class SplashScreenActivity : MxpSplashScreenActivity
    {
        public SplashScreenActivity()
            : base("Work Manager")
        {
        }
    }
}
