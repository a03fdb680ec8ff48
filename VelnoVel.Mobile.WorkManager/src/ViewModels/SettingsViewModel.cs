/*
 * Backs the settings screen: bound commands run device and account actions. SaveSettingChanges
 * persists the shared app settings, then pushes changed values into the running sync monitor, the
 * background sync schedule and the runtime log level. The Settings property reads the global app
 * settings on each access, so every method sees the current values. Deleting user data is the
 * longest path: it stops sync, saves the profile without its last active connection and deletes
 * the stored connection record. It then clears the work order, task and spares caches, saves the
 * connection again as a new active record, publishes the id change and restarts sync.
 */
using System.Threading.Tasks;
using MvvmCross.Commands;
using VelnoVel.Core;
using VelnoVel.Core.Logging;
using VelnoVel.Mobile.Core;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Core.Device;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Plugins;
using VelnoVel.Mobile.WorkManager.Repositories;
using Plugin.Messaging;
using VelnoVel.Mobile.WorkManager.Sync;
using VelnoVel.Mobile.WorkManager.Cache;
using VelnoVel.Mobile.Plugins.Network.Http;
using System;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class SettingsViewModel : MxpViewModel, ISettingsViewModel
    {
        private readonly IOfflineStore _offlineStore;
        private readonly ISparesCache _sparesCache;
        private readonly ISyncMonitor _syncMonitor;
        private readonly IWorkOrderCache _workOrderCache;
        private readonly IWorkTasksCache _workTasksCache;
        private readonly ISaveUserProfileConnectionCommand _saveUserProfileConnectionCommand;
        private readonly IAppPermissions _appPermissions;

        /// <summary>
        /// Every command is created here, so bindings find them ready as soon as the view model is
        /// built; the async commands wrap the Task-returning handlers below, and the two plain
        /// commands wrap the synchronous ones.
        /// </summary>
        public SettingsViewModel(IOfflineStore offlineStore, ISyncMonitor syncMonitor, IWorkOrderCache workOrderCache,
            IWorkTasksCache workTaskCache, ISparesCache sparesCache,
            ISaveUserProfileConnectionCommand saveUserProfileConnectionCommand,
            IAppPermissions appPermissions)
        {
            _offlineStore = offlineStore;
            _syncMonitor = syncMonitor;
            _workOrderCache = workOrderCache;
            _workTasksCache = workTaskCache;
            _sparesCache = sparesCache;
            _saveUserProfileConnectionCommand = saveUserProfileConnectionCommand;
            _appPermissions = appPermissions;

            DeleteUserDataCommand = new MvxAsyncCommand(DeleteUserDataAsync);
            ShowFeedbackDisclaimerCommand = new MvxAsyncCommand<bool>(ShowFeedbackDisclaimerAsync);
            ShowTurnSyncOffAlertCommand = new MvxAsyncCommand(ShowTurnSyncOffAlertAsync);
            ResetSyncProfileCommand = new MvxAsyncCommand(ResetSyncProfileCommandAsync);
            EmailDeviceLogsCommand = new MvxAsyncCommand(EmailDeviceLogsAsync);
            ShowPrivacyPolicyCommand = new MvxAsyncCommand(ShowPrivacyPolicyAsync);
            ShowRecentChangesCommand = new MvxCommand(ShowRecentChanges);
            RateThisAppCommand = new MvxCommand<string>(RateThisApp);
        }

        public IMvxAsyncCommand DeleteUserDataCommand { get; set; }

        public IMvxAsyncCommand EmailDeviceLogsCommand { get; set; }

        public IMvxAsyncCommand ResetSyncProfileCommand { get; set; }

        public IMvxAsyncCommand ShowPrivacyPolicyCommand { get; set; }

        public IMvxCommand<string> RateThisAppCommand { get; set; }

        public IMvxCommand ShowRecentChangesCommand { get; set; }

        /// <summary>
        /// Casts the global application settings on every read; if they do not implement
        /// IAppSettings the cast throws InvalidCastException.
        /// </summary>
        public IAppSettings Settings
        {
            get { return (IAppSettings)Mxp.App.Settings; }
        }

        public IMvxAsyncCommand<bool> ShowFeedbackDisclaimerCommand { get; set; }

        public IMvxAsyncCommand ShowTurnSyncOffAlertCommand { get; set; }

        /// <summary>
        /// Save runs first; the two follow-up steps then compare running state against Settings and
        /// change only what differs, so saving with nothing edited only writes the settings again.
        /// </summary>
        public void SaveSettingChanges()
        {
            Settings.Save();
            ChangeSyncSettings();
            ChangeLogLevel();
        }

        /// <summary>
        /// Closing returns a go-back request carrying the SettingsView key.
        /// </summary>
        protected override NavigationRequest OnClose()
        {
            return new GoBackNavigationRequest("SettingsView");
        }

        private void ChangeLogLevel()
        {
            var newSettingLogLevel = Settings.LogLevel;
            // Update log level.
            var currentLogLevel = LoggerBase.RunTimeLogLevel;
            // The runtime level changes only when it differs from the saved one: switching from
            // Info to Debug logs one warning and sets Debug, while saving again with Debug changes
            // nothing.
            if (currentLogLevel != (LogLevel?)newSettingLogLevel)
            {
                Logger.Warn("Settings: LogLevel changed [Setting={0}]", newSettingLogLevel);
                LoggerBase.RunTimeLogLevel = newSettingLogLevel;
            }
        }

        /// <summary>
        /// Does nothing when the sync monitor has no settings object; otherwise each of the three
        /// values is compared and copied on its own, with one info log per change.
        /// </summary>
        private void ChangeSyncSettings()
        {
            // Update sync settings.
            if (_syncMonitor.Settings != null)
            {
                if (_syncMonitor.Settings.WifiOnly != Settings.SyncWifiOnly)
                {
                    Logger.Info("Settings: SyncWifiOnly changed [Setting={0}]", Settings.SyncWifiOnly);
                    _syncMonitor.Settings.WifiOnly = Settings.SyncWifiOnly;
                }
                if (_syncMonitor.Settings.DocumentsWifiOnly != Settings.SyncDocumentsWifiOnly)
                {
	                Logger.Info("Settings: SyncDocumentsWifiOnly changed [Setting={0}]", Settings.SyncDocumentsWifiOnly);
	                _syncMonitor.Settings.DocumentsWifiOnly = Settings.SyncDocumentsWifiOnly;
                }
                // Only an interval change reschedules background sync; the Wi-Fi flags just update
                // the monitor.
                if (_syncMonitor.Settings.IntervalInMinutes != Settings.SyncIntervalMinutes)
                {
                    Logger.Info("Settings: SyncInterval changed [Setting={0}]", Settings.SyncIntervalMinutes);
                    _syncMonitor.Settings.IntervalInMinutes = Settings.SyncIntervalMinutes;
                    // For example, moving from 15 to 30 minutes sets the monitor interval to 30
                    // and schedules with SyncOptions(30).
                    IoC.Resolve<IBackgroundSyncManager>()
                        .ScheduleBackgroundSync(new SyncOptions(Settings.SyncIntervalMinutes));
                }
            }
        }

        private async Task DeleteUserDataAsync()
        {
            // While sync is running the user gets a warning and the method returns before asking
            // for confirmation.
            if (_syncMonitor.IsSyncing)
            {
                await ShowAlertAsync(AppResources.MessageSyncInProgress, AlertSeverity.Warning);
                return;
            }

            var result = await ShowConfirmationAsync(
                AppResources.MessageSyncDeleteUserDataConfirmation,
                AppResources.SettingsSyncDeleteUserData);

            // Nothing happens unless the user answers Yes; answering No leaves sync running as it
            // was.
            if (result == ConfirmationButtonResult.Yes)
            {
                // Collects the result of every store call, so one validity check decides between
                // success tracking and the error alert.
                var results = new Notification();

                // The spinner is disposed when this block ends, before the outcome is reported.
                using (ShowProgressSpinner(AppResources.MessageDeletingUserData))
                {
                    // Sync stops before any record changes and is started again after this block,
                    // whether the deletion succeeded or failed.
                    _syncMonitor.Stop(true);

                    UserProfile userProfile = Mxp.App.State().ActiveUserProfile;
                    UserProfileConnection userProfileConnection = Mxp.App.State().ActiveUserProfileConnection;
                    // Clearing this before the connection is deleted means the saved profile no
                    // longer refers to the removed record.
                    userProfile.LastActiveConnectionId = null;

                    results.AddRange(await _offlineStore.UserProfiles.SaveUserProfileAsync(userProfile));
                    // Deletes the stored connection record by its id; the in-memory connection
                    // object is kept and saved again below.
                    results.AddRange(
                        await _offlineStore.UserProfileConnections.DeleteUserProfileConnectionAsync(
                            userProfileConnection.Id.Value));

                    // The caches are cleared only when both the profile save and the connection
                    // delete succeeded.
                    if (results.IsValid())
                    {
                        // Clear the work order and task caches.
                        _workOrderCache.Clear();
                        _workTasksCache.Clear();
                        _sparesCache.Clear();

                        // Captured before Id is cleared below, so the event can report the old id
                        // next to the new one.
                        var oldUserProfileConnectionId = userProfileConnection.Id.Value;

                        // Clearing the id and sync URL makes the save store the connection as a
                        // new record with no sync profile, again the active one; it keeps its sign-in
                        // (the password is not kept, so it is not logged on again).
                        userProfileConnection.Id = null;
                        userProfileConnection.SyncProfileUrl = null;

                        // Saves the connection as the active one without logging in; its
                        // notification is merged, so a failure here also leads to the error alert.
                        var userProfileResults = (await _saveUserProfileConnectionCommand.ExecuteAsync(
                                                      new SaveUserProfileCommandContext(userProfileConnection, makeThisMyActiveConnection: true, login: false)))
                            .Notification;
                        results.AddRange(userProfileResults);

                        if (results.IsValid())
                        {
                            // Sent only when every step succeeded, carrying the deleted
                            // connection's id and the id assigned by the save.
                            Messenger.Publish(new SyncDataDeletedEvent(this,
                                new SyncDataDeletedEventArgs(oldUserProfileConnectionId,
                                    userProfileConnection.Id.Value)));
                        }
                    }
                }

                // Tracking happens only on full success; any invalid result, from the first save
                // onward, shows the general error instead.
                if (results.IsValid())
                {
                    await Insights.Track("UserDataDeleted");
                }
                else
                {
                    await ShowAlertAsync(AppResources.MessageGeneralError, AlertSeverity.Error);
                }

                //sync and setting changed during above
                _syncMonitor.Start(new SyncSettings(Settings.SyncWifiOnly, Settings.SyncDocumentsWifiOnly, Settings.SyncIntervalMinutes));
            }
        }

        private async Task EmailDeviceLogsAsync()
        {
            // Storage permission is required; without it the method ends without doing anything.
            var permission =
                await _appPermissions.AllowUseStorageAsync(Notification.Success());

            if (permission)
            {
	            // The log is captured into the external Downloads folder, then the file picker
	            // opens at that file so the user chooses what to attach.
	            IFolder downloadsFolder = Platform.FileSystem.ExternalStorage.Downloads;
				IFile file = await Device.Log.CaptureToFileAsync(downloadsFolder.Path);
                var filePickerResult = await Device.FilePicker()
                                             .PickFileFromDeviceAsync(file.Path);                
	            // A cancelled pick, meaning a null result or an empty path, ends here and nothing
	            // is sent.
	            if (filePickerResult == null || string.IsNullOrEmpty(filePickerResult.Path))
		            return;
	            // The subject uses the app name, the body is built from the device log, and the
	            // picked file is attached with its MIME type.
	            IEmailMessage message = new EmailMessageBuilder()
	                                                 .Subject(Mxp.App.Name + " Device Log")
	                                                 .Body(Device.Log.BuildEmailLogBody())
	                                                 .WithAttachment(filePickerResult.Path,
	                                                     filePickerResult.MimeType)
	                                                 .Build();
	            IEmailTask emailTask = Device.Messaging().EmailMessenger;

	            // If the device cannot send email, the message is built but the method ends
	            // without sending it.
	            if (emailTask.CanSendEmail)
		            emailTask.SendEmail(message);
            }
        }

        /// <summary>
        /// Records a rating event, then hands the given app id to the resolved reviewer service.
        /// </summary>
        private void RateThisApp(string appId)
        {
            Insights.Track("UserRatedApp");
            IoC.Resolve<IMxpAppReviewer>().RateApp(appId);
        }

        /// <summary>
        /// Clears only the active connection's sync profile URL and saves the connection; its id,
        /// the caches and sync keep running as they are, unlike deleting user data.
        /// </summary>
        private async Task ResetSyncProfileCommandAsync()
        {
            await Insights.Track("UserResetSyncProfile");
            Logger.Debug("Settings: SyncProfile reset", Settings.SyncOn);

            var userProfileConnection = Mxp.App.State().ActiveUserProfileConnection;
            userProfileConnection.SyncProfileUrl = null;
            await _offlineStore.UserProfileConnections.SaveUserProfileConnectionAsync(userProfileConnection);

            // The confirmation alert is shown once the save call has completed.
            await ShowAlertAsync(AppResources.AlertSettingsUpdated, AppResources.AlertSettingsUpdateTitle);
        }

        private async Task ShowFeedbackDisclaimerAsync(bool on)
        {
            // The disclaimer appears only when feedback is turned on, and the setting changes
            // after the alert call completes; turning feedback off skips the alert.
            if (on)
            {
                await ShowAlertAsync(AppResources.AlertFeedbackSettingOn, AppResources.AlertDisclaimerTitle);
            }
            Settings.FeedbackOn = on;
            // The setting is already changed whatever this returns; only the info log depends on
            // the result.
            if (await Insights.ToggleEventTracking(on))
            {
                Logger.Info("Settings: FeedbackOn changed [Setting={0}]", on);
            }
        }

        /// <summary>
        /// Opens the privacy policy page in the device browser through the resolved web browser
        /// task.
        /// </summary>
        private async Task ShowPrivacyPolicyAsync()
        {
            await IoC.Resolve<IWebBrowserTask>().LaunchUrlAsync("http://www.vendor.example/privacy-policy");
        }

        private void ShowRecentChanges()
        {
            // Opens the recent-changes help page in general-use mode.
            IoC.Resolve<IAppNavigationService>().ShowHelpPage(HelpPage.RecentChanges, HelpPageMode.GeneralUse);
        }

        private async Task ShowTurnSyncOffAlertAsync()
        {
            // Warns only when sync is already off, so invoking this while sync is on shows
            // nothing.
            if (!Settings.SyncOn)
            {
                await ShowAlertAsync(AppResources.AlertSyncSettingOff, AlertSeverity.Warning);
            }
        }
    }
}
