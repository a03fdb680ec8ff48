/*
 * Base splash activity that runs the app bootstrap once per process and then starts the app. On a
 * first launch it adds a BootstrapLoaderFragment under a fixed tag, starts loading, and shows a
 * SplashScreenFragment that receives progress. After recreation mid-load, it finds the retained
 * loader by tag and either finishes at once or reattaches as its listener. OnStop detaches the
 * listener and OnStart checks again, so a completion that happened while stopped is handled on the
 * next start. A successful result passes either a link built from the launching Intent, or the
 * already-running flag, to IMxpAppStart.Start.
 */
using Android.Content.PM;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using MvvmCross;
using VelnoVel.Mobile.Core.Links;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.Core.Bootstrap
{
    public abstract class MxpSplashScreenActivity : AppCompatActivity, IBootstrapListener, ISplashScreen, IMxpView
    {
        /// <summary>
        /// These tags let fragments be found again after the activity is recreated.
        /// </summary>
        private const string TagDataLoader = "__SplashLoader";

        private const string TagSplashScreen = "__SplashScreen";

        /// <summary>
        /// Static, so OnComplete is serialised across every instance of any subclass.
        /// </summary>
        private static readonly object _syncRoot = new object();

        private string _appVersion;

        private BootstrapLoaderFragment _loaderFragment;

        private SplashScreenFragment _splashFragment;

        protected MxpSplashScreenActivity(string appName)
        {
            ShowProgress = false;
            AppName = appName;
        }

        /// <inheritdoc />
        public virtual void OnComplete(bool result)
        {
            lock (_syncRoot)
            {
                if (result)
                {
                    Mxp.Logger.Info($"MxpLifeCycle: App launch completed [AppAlreadyRunning={AppAlreadyRunning}].  Running IMxpAppStart.Start");
                    // When the link factory returns null, the boxed AppAlreadyRunning flag is
                    // passed instead; the object cast gives both operands of ?? the same type.
                    Mxp.IoC.Resolve<IMxpAppStart>().Start((object)Mxp.IoC.Resolve<IMxpAppLinkFactory>().CreateLink(Intent) ?? AppAlreadyRunning);
                }
            }
        }

        /// <inheritdoc />
        public void OnProgressUpdate(int value)
        {
            _splashFragment?.UpdateProgress(value);
        }

        /// <inheritdoc />
        public object DataContext { get; set; }

        /// <inheritdoc />
        public IMxpViewModel ViewModel { get; set; }

        /// <inheritdoc />
        public string AppName { get; set; }

        /// <inheritdoc />
        public string AppVersion
        {
            // The package VersionName is read on first access, unless a value was assigned
            // earlier.
            get { return _appVersion ?? (_appVersion = DefaultAppVersion()); }
            set { _appVersion = value; }
        }

        /// <inheritdoc />
        public bool ShowProgress { get; set; }

        private bool AppAlreadyRunning { get; set; }

        /// <summary>
        /// Queried from the package manager on every read; only DefaultAppVersion uses it.
        /// </summary>
        private PackageInfo PackageInfo => Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, 0);

        protected virtual void RequestSplashFeatures()
        {
            // Called before base.OnCreate in OnCreate, because window features must be requested
            // before content is added.
            RequestWindowFeature(WindowFeatures.NoTitle);
        }

        #region Activity Life Cycle

        protected override void OnCreate(Bundle savedInstanceState)
        {
            RequestSplashFeatures();
            base.OnCreate(savedInstanceState);

            // True means the bootstrapper already ran in this process, so no loader is needed.
            AppAlreadyRunning = MxpBootstrapperLoader.HasExecuted;
            if (!AppAlreadyRunning)
            {
                // Not created and running will be required to load.
                _loaderFragment = SupportFragmentManager.FindFragmentByTag(TagDataLoader) as BootstrapLoaderFragment;
                if (_loaderFragment == null)
                {
                    // Load App
                    _loaderFragment = BootstrapLoaderFragment.NewInstance(SupportFragmentManager, this);
                    // NewInstance has already set this activity as listener, so StartLoading will
                    // not throw; loading starts before the fragment is committed.
                    _loaderFragment.StartLoading(ApplicationContext);

                    var fragmentTransaction = SupportFragmentManager.BeginTransaction();
                    fragmentTransaction.Add(_loaderFragment, TagDataLoader);
                    fragmentTransaction.Commit();
                }
                else
                {
                    // Dialog recreated but while app loader fragment retained.
                    if (CheckCompletionStatus())
                    {
                        // The loader finished while no activity was listening: completion was
                        // handled and the splash was removed. Clearing the reference makes OnStart
                        // skip its check.
                        _loaderFragment = null;
                        return;
                    }
                }

                // Still loading: show the splash so progress updates have a target.
                ShowSplashScreen();
                return;
            }

            // App is ready to go - Splash delay completed.
            ShowSplashScreen();
            // Already-running path: the bootstrapper is initialised with true and this activity,
            // then completion is reported as successful without a loader.
            MxpBootstrapperLoader.Instance.Initialize(true, this);
            OnComplete(true);
        }

        protected override void OnStart()
        {
            base.OnStart();

            // Null on the already-running path and after OnCreate found the loader already
            // complete.
            if (_loaderFragment != null)
            {
                // Dialog may have been recreated while the loader is running.
                // so keep checking untill complete.
                CheckCompletionStatus();
            }
        }

        protected override void OnStop()
        {
            base.OnStop();

            // Unhook as listening for progress update will
            // not be required until activity is active again.
            if (_loaderFragment != null)
            {
                // Progress and completion now stop reaching this stopped activity; the fragment
                // still records IsComplete and Result for CheckCompletionStatus.
                _loaderFragment.BootstrapListener = null;
            }
        }

        #endregion Activity Life Cycle

        #region Helper Methods

        private bool CheckCompletionStatus()
        {
            // Example: loading ends while the activity is stopped, so Result=true is stored; on
            // OnStart, OnComplete(true) runs and the splash fragment is removed.
            if (_loaderFragment.IsComplete)
            {
                OnComplete(_loaderFragment.Result);
                _splashFragment = SupportFragmentManager.FindFragmentByTag(TagSplashScreen) as SplashScreenFragment;
                if (_splashFragment != null)
                {
                    var transaction = SupportFragmentManager.BeginTransaction();
                    transaction.Remove(_splashFragment);
                    transaction.Commit();
                }

                return true;
            }

            // Not finished yet: reattach, because OnStop or recreation may have left the fragment
            // without a listener.
            _loaderFragment.BootstrapListener = this;
            return false;
        }

        private string DefaultAppVersion()
        {
            return PackageInfo.VersionName;
        }

        private void ShowSplashScreen()
        {
            _splashFragment = SupportFragmentManager.FindFragmentByTag(TagSplashScreen) as SplashScreenFragment;
            // Reuses a splash fragment that the fragment manager restored after recreation, rather
            // than adding a second one.
            if (_splashFragment == null)
            {
                _splashFragment = SplashScreenFragment.NewInstance(this, ShowProgress, AppName, AppVersion);
                var fragmentTransaction = SupportFragmentManager.BeginTransaction();
                var viewId = Android.Resource.Id.Content;
                // The splash is placed in the window's root content view.
                fragmentTransaction.Add(viewId, _splashFragment, TagSplashScreen);
                fragmentTransaction.Commit();
            }
        }

        #endregion Helper Methods
    }
}
