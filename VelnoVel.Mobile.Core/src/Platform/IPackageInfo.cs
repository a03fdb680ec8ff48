/*
 * Single query returning the package version as a PackageVersion.
 */
namespace VelnoVel.Mobile.Core.Platform
{
    public interface IPackageInfo
    {
        PackageVersion GetPackageVersion();
    }
}
