/*
 * Asks Android's package manager of the running application about device features and about the
 * application's own installed package.
 */
using Android.App;
using Android.Content.PM;

namespace VelnoVel.Mobile.Core
{
    /// <summary>
    /// The package manager of the running application.
    /// </summary>
    public class AndroidPackageManager : IAndroidPackageManager
    {
        public bool HasSystemFeature(string systemFeature)
        {
            return Application.Context.PackageManager.HasSystemFeature(systemFeature);
        }

        public PackageInfo GetPackageInfo()
        {
            // Flags 0 asks for the package's basic info with no optional sections.
            return Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0);
        }
    }
}
