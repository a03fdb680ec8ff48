namespace VelnoVel.Mobile.Core
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    using VelnoVel.Mobile.Core.Platform;

    /// <summary>
    /// Raises property changes so bound views follow start, suspend and update state.
    /// </summary>
    public interface IMxpApp : INotifyPropertyChanged
    {
        string ApiKey { get; }
        MxpAppType AppType { get; }
        string Name { get; }
        bool IsFirstLaunch { get; }
        bool IsUpdateLaunch { get; }
        PlatformMoniker Platform { get; }
        IMxpAppSettings Settings { get; }
        IFeatures Features { get; }
	    IList<IMxpAppUpdate> Updates { get; }
	    PackageVersion VersionInfo { get; }
        bool IsStarted { get; }

        /// <summary>
        /// The result reports whether the exception was dealt with.
        /// </summary>
        bool HandleException(Exception ex);
        void Resume();
        void Start();
        void Suspend();
    }
    
    /// <summary>
    /// Tells a full app apart from a background task, which has no UI, and from an app run under test, which asks
    /// the user nothing.
    /// </summary>
    public enum MxpAppType
    {
		App,
		BackgroundTask,
		Test
	}
}
