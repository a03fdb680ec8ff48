/*
 * Updates an app between OldVersion and NewVersion, holds first-launch and update-launch flags,
 * and reports through an optional listener.
 */
namespace VelnoVel.Mobile.Core
{
    using Platform;

    public interface IMxpAppUpdater
    {
        bool IsFirstLaunch { get; set; }
        bool IsUpdateLaunch { get; set; }
        IMxpAppUpdaterListener Listener { get; set; }
        VersionNumbers NewVersion { get; }
        VersionNumbers OldVersion { get; }
        bool UpdateApp(IMxpApp app);
    }
}
