/*
 * Update step that, on an update launch from a version older than the one it was built with, puts
 * the stored sync interval back to the app default.
 */
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Platform;
using System;


namespace VelnoVel.Mobile.WorkManager.Updates
{
    public class ResetSyncIntervalUpdate : IMxpAppUpdate
    {
        public ResetSyncIntervalUpdate(VersionNumbers version)
        {
            Version = version;
        }

        VersionNumbers Version { get; }

        public bool CanExecute(IMxpApp app, VersionNumbers oldVersion, VersionNumbers newVersion)
        {
            // The step is skipped when the launch is not an update launch, or when the old version
            // is equal to or newer than Version.
            return app.IsUpdateLaunch && (oldVersion < Version);
        }

        public void Execute(IMxpApp app, VersionNumbers oldVersion, VersionNumbers newVersion)
        {
            //reset sync interval minutes to 15 min
            var application = (App)app;
            application.Settings.SyncIntervalMinutes = AppSettingsDefaults.DefaultSyncIntervalMinutes;
        }
    }
}
