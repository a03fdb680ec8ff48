/*
 * One version upgrade step: a check and an action, both given the app and the old and new
 * versions.
 */
namespace VelnoVel.Mobile.Core
{
    using VelnoVel.Mobile.Core.Platform;

    public interface IMxpAppUpdate
    {
        bool CanExecute(IMxpApp app, VersionNumbers oldVersion, VersionNumbers newVersion);
        void Execute(IMxpApp app, VersionNumbers oldVersion, VersionNumbers newVersion);
    }
}
