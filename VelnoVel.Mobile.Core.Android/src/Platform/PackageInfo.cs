/*
 * Builds the app's package version from the package info returned by the resolved Android package
 * manager. It pairs the version name with the version code formatted as an invariant-culture
 * string.
 */
using System.Globalization;
using Android.OS;
using VelnoVel.Mobile.Core;

namespace VelnoVel.Mobile.Core.Platform
{
    public class PackageInfo : IPackageInfo
    {
        public PackageVersion GetPackageVersion()
        {
            var packageManager = Mxp.IoC.Resolve<IAndroidPackageManager>();
            var packageInfo = packageManager.GetPackageInfo();

            // From API level 28 the long version code is used. Earlier levels fall back to the int
            // VersionCode.
            if ((int)Build.VERSION.SdkInt >= 28)
            {
                return new PackageVersion(packageInfo.VersionName, packageInfo.LongVersionCode.ToString(CultureInfo.InvariantCulture));
            }

            return new PackageVersion(packageInfo.VersionName, packageInfo.VersionCode.ToString(CultureInfo.InvariantCulture));
        }
    }
}
