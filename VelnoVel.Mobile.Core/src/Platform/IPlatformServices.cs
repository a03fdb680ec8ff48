/*
 * Gathers per-platform services behind one object: resources, cache, timers, UI dispatch,
 * settings, files, cryptography and package info.
 */
using VelnoVel.Mobile.Core.Security;
using System;

namespace VelnoVel.Mobile.Core.Platform
{
    public interface IPlatformServices
    {
        IResourceLoader ResourceLoader { get; }
        IApplicationCache ApplicationCache { get; }
        ITimerFactory Timer { get; }
        IDispatchOnUIThread Dispatcher { get; }
        ISettingsStore SettingsStore { get; }
        IFileSystem FileSystem { get; }
        ICryptographer Crypto { get; }
        ICountdownTimer CountdownTimer { get; }
        IPackageInfo PackageInfo { get; }

        /// <summary>
        /// PlatformMoniker is a flag set, so passing All (value 3) covers both Android and iOS.
        /// </summary>
        void OnPlatform(PlatformMoniker platform, Action action);
    }
}
