/*
 * Sets up the app's startup. The constructor registers feature toggles and one versioned update.
 * OnStart then runs, in order: network monitoring, opening the local database, resolving the
 * active user profile state, starting the sync monitor and scheduling background sync. A failure
 * anywhere in that sequence is logged as fatal and rethrown. A DbStoreException while opening the
 * database can be recovered by deleting and rebuilding the database file once the user agrees.
 * Help-page flags are passed through to the typed settings.
 */
using System;
using MvvmCross;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Notifications;
using VelnoVel.Mobile.Core.Notifications.Confirmations;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.Core.Resources;
using VelnoVel.Mobile.Plugins.Network;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Database;
using VelnoVel.Mobile.WorkManager.Features;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.Sync;
using VelnoVel.Mobile.WorkManager.Updates;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager
{
  /// <summary>
  /// Application root; relies on the base class for settings, features, updates and the
  /// update-launch flag.
  /// </summary>
  public class App : MxpAppBase, IApp
  {
    public const string ApplicationTitle = "Work Manager";

    private const string DatabaseFileName = "WorkManager.db";

    /// <summary>
    /// The API key string comes from the enum entity value of ApiKeyType.WorkManager. Features and
    /// updates are added only after the base constructor has run.
    /// </summary>
    public App(AppSettings appSettings, IMxpAppUpdater appUpdater, PlatformMoniker platform)
      : base(platform, appSettings, appUpdater, ApiKeyType.WorkManager.GetEnumEntityValue<string>())
    {
      AddFeatures();
      AddUpdates();
    }

    public bool HasShownHelpPage(HelpPage page)
    {
      return Settings.HasShownHelpPage(page);
    }

    public void MarkHelpPage(HelpPage page, bool shown)
    {
      Settings.MarkHelpPage(page, shown);
    }

    public void MarkAllHelpPages(bool shown)
    {
      Settings.MarkAllHelpPages(shown);
    }

    public void ClearHelpPagesShown()
    {
      Settings.ClearHelpPagesShown();
    }

    /// <summary>
    /// Base update handling runs first. Only on an update launch is RecentChanges marked as not
    /// shown, so that help page counts as unseen again.
    /// </summary>
    public override void OnUpdateApp(IMxpAppUpdater updater)
    {
      base.OnUpdateApp(updater);

      if (IsUpdateLaunch)
      {
        MarkHelpPage(HelpPage.RecentChanges, false);
      }
    }

    /// <summary>
    /// The getter casts the base settings, so it throws InvalidCastException if base.Settings holds
    /// another settings type.
    /// </summary>
    public AppSettings Settings
    {
      get => (AppSettings) base.Settings;
      set => base.Settings = value;
    }

    /// <summary>
    /// Resolved from the container on every access rather than cached.
    /// </summary>
    private IBackgroundSyncManager SyncManager => Mxp.IoC.Resolve<IBackgroundSyncManager>();

    public override bool HandleException(Exception ex)
    {
      // Falls back to "unknown" when the state, the active connection or its URL is null, so
      // logging never fails here before the base handler decides the return value.
      var serverUrl = Mxp.App.State()?.ActiveUserProfileConnection?.ServerUrl ?? "unknown";
      Mxp.Logger.Warn("App unhandled exception. Server url=" + serverUrl);
      return base.HandleException(ex);
    }

    protected override void OnStart()
    {
      base.OnStart();

      try
      {
        Mxp.Platform.NetworkMonitor().Start();

        OpenDbStore();

        TryResolveWorkManagerState();

        StartSyncMonitor();

        ScheduleBackgroundSync();
      }
      catch (Exception ex)
      {
        Mxp.Logger.Fatal(ex, "Error on starting app");
        // A bare throw keeps the original stack trace after the fatal log entry.
        throw;
      }
    }

    private void AddFeatures()
    {
      Features.Add(new CreateWorkOrderToggle());
      Features.Add(new AddWorkOrderFailureAnalysisToggle());
      Features.Add(new AddAndEditSparesToggle());
      Features.Add(new AddAndEditSparesPhase2Toggle());
      Features.Add(new Ok514Sp1Toggle());
      Features.Add(new Ok516Sp1Toggle());
      Features.Add(new Ok516Sp2Toggle());
      Features.Add(new Ok516Sp3Toggle());
      Features.Add(new Ok517Sp0Toggle());
      Features.Add(new Ok518Sp0Toggle());
    }

    private void AddUpdates()
    {
      // The sync-interval reset is tied to version 1.9.0 through the parsed version number.
      Updates.Add(new ResetSyncIntervalUpdate(VersionNumbers.Parse("1.9.0")));
    }

    private void DeleteDatabase()
    {
      // The async storage calls are blocked on with Result and Wait. If the file is missing or the
      // check returns anything other than FileExists, nothing is deleted.
      var localStorage = Mxp.Platform.FileSystem.LocalStorage;

      if (localStorage.CheckExistsAsync(DatabaseFileName).Result == ExistenceCheckResult.FileExists)
      {
        var file = localStorage.GetFileAsync(DatabaseFileName).Result;
        file.DeleteAsync().Wait();
      }
    }

    /// <summary>
    /// Returns true only after the user agrees, the database file is deleted and setup runs again.
    /// Test builds never prompt and always return false, so the startup failure propagates; so does a
    /// start on the UI thread, which could not show the dialog while it waits for the answer.
    /// </summary>
    private bool HandleDbStartupException()
    {
      if (AppType == MxpAppType.Test || Mxp.Dispatcher.IsOnUIThread)
      {
        return false;
      }

      var appNavigationService = Mxp.IoC.Resolve<INotificationService>();
      var confirmation = appNavigationService.ShowConfirmationAsync(
        new YesNoConfirmation(AppResources.AlertStartupError, CoreResources.AlertErrorTitle)).Result;

      if (confirmation.Confirmed)
      {
        Mxp.Logger.Info("Recreating DB");
        DeleteDatabase();
        // If this second setup attempt throws DbStoreException again, OpenDbStore's handler runs
        // again and prompts the user once more.
        OpenDbStore();
        return true;
      }

      return false;
    }

    private void OpenDbStore()
    {
      try
      {
        Mxp.IoC.Resolve<IDatabaseSetup>().SetupDatabase(DatabaseFileName);
      }
      catch (DbStoreException)
      {
        // A false result means the user declined the rebuild, the app is a test build or it starts on
        // the UI thread, so the original DbStoreException is rethrown unchanged.
        if (!HandleDbStartupException())
        {
          throw;
        }
      }
    }

    private void ScheduleBackgroundSync()
    {
      // The same SyncIntervalMinutes value is also passed to the sync monitor in StartSyncMonitor.
      var syncInterval = Settings.SyncIntervalMinutes;
      SyncManager.ScheduleBackgroundSync(new SyncOptions(syncInterval));
    }

    private void StartSyncMonitor()
    {
      // The monitor gets the Wi-Fi-only flags for data and documents as well as the interval, all
      // read from current settings.
      Mxp.App.SyncMonitor().Start(new SyncSettings(
        Settings.SyncWifiOnly, Settings.SyncDocumentsWifiOnly, Settings.SyncIntervalMinutes));
    }

    private void TryResolveWorkManagerState()
    {
      Mxp.Logger.Info("App: Try to resolve WorkManager state");

      // A valid existing state is only logged, and the save command is skipped.
      if (Mxp.App.State().IsValid())
      {
        Mxp.Logger.Info(
          $"App: WorkManager state valid: UserProfile={Mxp.App.State().ActiveUserProfile?.Id} UserProfileConnection={Mxp.App.State().ActiveUserProfileConnection?.Id} ServerUrl={Mxp.App.State().ActiveUserProfileConnection?.ServerUrl} ConnectionName={Mxp.App.State().ActiveUserProfileConnection?.ServerConnectionName}");

        return;
      }

      // When the state is not valid, the save command tries to resolve it. If it fails, the
      // notification is logged as an error and startup continues to the sync steps.
      var saveStateResult = Mxp.IoC.Resolve<ISaveWorkManagerStateCommand>()
        .Execute(new ResolveWorkManagerStateContext());

      if (saveStateResult.Notification.IsValid())
      {
        Mxp.Logger.Info(
          $"App: Current WorkManager state: UserProfile={Mxp.App.State().ActiveUserProfile?.Id} UserProfileConnection={Mxp.App.State().ActiveUserProfileConnection?.Id} ServerUrl={Mxp.App.State().ActiveUserProfileConnection?.ServerUrl} ConnectionName={Mxp.App.State().ActiveUserProfileConnection?.ServerConnectionName}");
      }
      else
      {
        Mxp.Logger.Error("App: Could not resolve WorkManagerState: " + saveStateResult.Notification);
      }
    }
  }

  /// <summary>
  /// Immutable pair of a user profile and its connection, both fixed at construction.
  /// </summary>
  public sealed class AppNavigationServiceState
  {
    public AppNavigationServiceState(UserProfile userProfile, UserProfileConnection userProfileConnection)
    {
      UserProfile = userProfile;
      UserProfileConnection = userProfileConnection;
    }

    public UserProfile UserProfile { get; }

    public UserProfileConnection UserProfileConnection { get; }
  }
}
