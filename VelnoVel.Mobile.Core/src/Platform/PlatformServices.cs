using System;
using VelnoVel.CoreXp;

namespace VelnoVel.Mobile.Core.Platform
{
    public class PlatformServices : IPlatformServices
    {
        public PlatformServices()
        {

        }

        /// <summary>
        /// Each getter resolves from the container on every access, so the instance returned
        /// reflects the current registration rather than one captured at construction.
        /// </summary>
        public IDispatchOnUIThread Dispatcher { get { return Mxp.IoC.Resolve<IDispatchOnUIThread>(); } }

        public IResourceLoader ResourceLoader { get { return Mxp.IoC.Resolve<IResourceLoader>(); } }

    
        public IApplicationCache ApplicationCache { get { return Mxp.IoC.Resolve<IApplicationCache>(); } }

   
        public ISettingsStore SettingsStore { get { return Mxp.IoC.Resolve<ISettingsStore>(); } }

     
        public IFileSystem FileSystem { get { return Mxp.IoC.Resolve<IFileSystem>(); } }

        public ICountdownTimer CountdownTimer { get { return Mxp.IoC.Resolve<ICountdownTimer>();} }

        public ITimerFactory Timer { get { return Mxp.IoC.Resolve<ITimerFactory>(); } }

        public IPackageInfo PackageInfo { get { return Mxp.IoC.Resolve<IPackageInfo>(); } }

        public Security.ICryptographer Crypto { get { return Mxp.IoC.Resolve<Security.ICryptographer>(); } }

        /// <summary>
        /// Runs the action synchronously and only when the given platform, or a combination of
        /// them such as All, covers the one the running app reports; on any other platform nothing
        /// happens.
        /// </summary>
        public void OnPlatform(PlatformMoniker platform, Action action)
        {
            if( (platform & Mxp.App.Platform) != 0 )
                action();
        }
    }
}
