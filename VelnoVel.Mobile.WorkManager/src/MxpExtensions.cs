/*
 * Adds helper extensions for the app shell: version comparisons against the active server
 * connection, shortcuts that resolve shared services from the Mxp.IoC container, local-storage
 * file creation and an insights helper. The version helpers read ServerVersion from the state
 * bundle's ActiveUserProfileConnection, which is resolved again on each call. They treat a missing
 * or empty version as meeting no requirement.
 */
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Device;
using VelnoVel.Mobile.Core.Logging;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.WorkManager.Common;
using VelnoVel.Mobile.WorkManager.Sync;

namespace VelnoVel.Mobile.WorkManager
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public static class MxpExtensions
    {
        /// <summary>
        /// Compares major, then minor, then revision, and stops at the first part that differs. For
        /// 2.5.1 against 2.4.9 the minor parts decide and the result is true; against 2.5.1 the
        /// equal revisions give true.
        /// </summary>
        public static bool IsLaterOrEqualTo(this VersionNumbers version, int major, int minor, int revision)
        {
            if (version.Major != major)
                return version.Major > major;

            if (version.Minor != minor)
                return version.Minor > minor;

            return version.Revision >= revision;
        }

        public static bool IsServerVersionLaterOrEqualTo(this IMxpApp app, int major, int minor, int revision)
        {
            // A null anywhere along the chain, or an empty string, returns false without trying to
            // parse.
            var version = app.State()?.ActiveUserProfileConnection?.ServerVersion;
            if (string.IsNullOrEmpty(version))
                return false;

            return VersionNumbers.Parse(version).IsLaterOrEqualTo(major, minor, revision);
        }

        public static bool IsVersionLaterOrEqualTo(this string serverVersion, int major, int minor, int revision)
        {
            return !string.IsNullOrEmpty(serverVersion) && VersionNumbers.Parse(serverVersion).IsLaterOrEqualTo(major, minor, revision);
        }

        public static IAppNavigationService NavigationService(this IMxpApp app) => Mxp.IoC.Resolve<IAppNavigationService>();

        public static INetworkUtilities NetworkUtilities(this IMxpApp app) => Mxp.IoC.Resolve<INetworkUtilities>();

        public static IWorkManagerStateBundle State(this IMxpApp app) => Mxp.IoC.Resolve<IWorkManagerStateBundle>();

        public static ISyncMonitor SyncMonitor(this IMxpApp app) => Mxp.IoC.Resolve<ISyncMonitor>();

        public static IFilePickerTask FilePicker(this IDevice device) => Mxp.IoC.Resolve<IFilePickerTask>();

        /// <summary>
        /// Creates (or replaces) a file in the named folder of local storage.
        /// </summary>
        public static async Task<IFile> CreateLocalStorageFileAsync(this IFileSystem fileSystem, string fileName, string folderName)
        {
            // OpenIfExists reuses an existing folder, while ReplaceExisting overwrites any file
            // with the same name.
            var folder = await fileSystem.LocalStorage.CreateFolderAsync(folderName, CreationCollisionOption.OpenIfExists);
            return await folder.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting);
        }

        public static IDisposable TrackWithTimer(this IMxpInsights insights, string @event, IDictionary<string, string> data = null)
        {
            // Track is not called here; the call is handed to a DisposableAction and happens
            // through the returned object.
            return new DisposableAction(() => insights.Track(@event, data));
        }

        public static VersionNumbers TryGetActiveConnectionVersion(this IMxpApp app)
        {
            var version = app.State()?.ActiveUserProfileConnection?.ServerVersion;
            // Returns null instead of parsing when no version is known, so callers must check for
            // null.
            return string.IsNullOrEmpty(version) ? null : VersionNumbers.Parse(version);
        }
    }
}
