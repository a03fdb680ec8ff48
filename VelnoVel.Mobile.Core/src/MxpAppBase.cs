namespace VelnoVel.Mobile.Core
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    using VelnoVel.Mobile.Core.Platform;

    /// <summary>
    /// Base of the app object. Start runs once: the updater compares the stored version with the installed one
    /// (calling OnUpdateApp on a first or update launch), then OnStart runs and IsStarted turns true.
    /// </summary>
    public abstract class MxpAppBase : IMxpApp, IMxpAppUpdaterListener
    {
        private bool _isStarted;

        protected MxpAppBase(PlatformMoniker platform, IMxpAppSettings settings, IMxpAppUpdater updater, string apiKey)
        {
            Platform = platform;
            Settings = settings ?? throw new ArgumentNullException(nameof(settings));
            Updater = updater ?? throw new ArgumentNullException(nameof(updater));
            ApiKey = apiKey;
            AppType = MxpAppType.App;
            Features = new Features();
            Updates = new List<IMxpAppUpdate>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string ApiKey { get; }

        /// <summary>
        /// App by default; a host that runs without UI or under test sets it before Start.
        /// </summary>
        public MxpAppType AppType { get; set; }

        public IFeatures Features { get; }

        public bool IsFirstLaunch => Updater.IsFirstLaunch;

        public bool IsStarted
        {
            get => _isStarted;
            private set
            {
                _isStarted = value;
                OnPropertyChanged();
            }
        }

        public bool IsUpdateLaunch => Updater.IsUpdateLaunch;

        public string Name => Settings.Name;

        public PlatformMoniker Platform { get; }

        public IMxpAppSettings Settings { get; set; }

        public IList<IMxpAppUpdate> Updates { get; }

        public PackageVersion VersionInfo => Mxp.Platform.PackageInfo.GetPackageVersion();

        protected IMxpAppUpdater Updater { get; }

        /// <summary>
        /// Logs the exception and reports it as a crash; returns false, so the caller's default handling goes on.
        /// </summary>
        public virtual bool HandleException(Exception ex)
        {
            Mxp.Logger.Error(ex, "Mxp: Unhandled exception in " + Name);
            Mxp.Insights?.HandleCrash(ex);
            return false;
        }

        /// <summary>
        /// Runs every registered update whose CanExecute agrees for the updater's old and new versions.
        /// </summary>
        public virtual void OnUpdateApp(IMxpAppUpdater updater)
        {
            foreach (var update in Updates)
            {
                if (update.CanExecute(this, updater.OldVersion, updater.NewVersion))
                {
                    Mxp.Logger.Info("Mxp: Running app update " + update.GetType().Name);
                    update.Execute(this, updater.OldVersion, updater.NewVersion);
                }
            }
        }

        public void Resume()
        {
            Mxp.Logger.Info("MxpLifecycle: App resumed");
            OnResume();
        }

        public void Start()
        {
            if (IsStarted)
            {
                return;
            }

            Mxp.Logger.Info("MxpLifecycle: Starting " + Name);
            Updater.Listener = this;
            Updater.UpdateApp(this);
            OnStart();
            IsStarted = true;
        }

        public void Suspend()
        {
            Mxp.Logger.Info("MxpLifecycle: App suspended");
            OnSuspend();
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnSuspend()
        {
        }
    }
}
