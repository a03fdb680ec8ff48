namespace VelnoVel.Mobile.Core
{
    using VelnoVel.Mobile.Core.Platform;

    /// <summary>
    /// Reads the version stored in the app settings and the installed package version. No stored version is a first
    /// launch (the registered IMxpAppSettingsDefaults fill in the settings); a lower stored version is an update launch.
    /// Either way the listener is told and the installed version is stored.
    /// </summary>
    public class MxpAppUpdater : IMxpAppUpdater
    {
        public bool IsFirstLaunch { get; set; }

        public bool IsUpdateLaunch { get; set; }

        public IMxpAppUpdaterListener Listener { get; set; }

        public VersionNumbers NewVersion { get; private set; }

        public VersionNumbers OldVersion { get; private set; }

        /// <summary>
        /// Returns true on a first or update launch.
        /// </summary>
        public bool UpdateApp(IMxpApp app)
        {
            var storedVersion = app.Settings.Version;
            OldVersion = string.IsNullOrEmpty(storedVersion) ? null : VersionNumbers.Parse(storedVersion);
            NewVersion = app.VersionInfo.ToVersionNumbers();
            IsFirstLaunch = OldVersion == null;
            IsUpdateLaunch = !IsFirstLaunch && OldVersion < NewVersion;

            if (!IsFirstLaunch && !IsUpdateLaunch)
            {
                return false;
            }

            Mxp.Logger.Info("Mxp: {0} launch [OldVersion={1}, NewVersion={2}]", IsFirstLaunch ? "First" : "Update", OldVersion, NewVersion);
            if (IsFirstLaunch && Mxp.IoC.TryResolve(out IMxpAppSettingsDefaults defaults))
            {
                defaults.InsertDefaults(app.Settings);
            }

            Listener?.OnUpdateApp(this);

            app.Settings.Version = NewVersion.ToString();
            app.Settings.Save();
            return true;
        }
    }
}
