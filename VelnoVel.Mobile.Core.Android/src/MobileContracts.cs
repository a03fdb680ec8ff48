/*
 * Declares Android contracts: one checks system features and reads package info, the other is
 * notified when an activity is set.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace VelnoVel.Mobile.Core
{
    public interface IAndroidPackageManager
    {
        bool HasSystemFeature(string systemFeature);

        PackageInfo GetPackageInfo();
    }

    public interface IMxpActivityMonitorListener
    {
        void OnActivitySet(Activity activity);
    }
}
