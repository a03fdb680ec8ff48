/*
 * Runs the offline sync for every stored user profile connection and tracks whether sync is
 * allowed and whether one is in progress. Start stores the settings and switches IsRunning on.
 * ExecuteSyncAsync then walks the connections, and for each one processes offline sync records,
 * checks CanConnect, downloads server changes, uploads queued work order packages and downloads
 * again. Progress and failures go through the injected notifier, which wraps a fresh SyncResult
 * per connection, and a per-connection CancellationTokenSource lets RequestSyncCancellation or
 * Stop interrupt the work.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Plugins.Auth.Models;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Services;
using VelnoVel.Mobile.Plugins.Network;
using VelnoVel.Mobile.Plugins.Auth.Services;
using VelnoVel.Mobile.WorkManager.Features;
using static VelnoVel.Mobile.Core.Mxp;

namespace VelnoVel.Mobile.WorkManager.Sync
{
	public class SyncMonitor : VelnoVel.Core.BindableObjectBase, ISyncMonitor, INotifyPropertyChanged
	{
		/// <summary>
		/// Cached file store settings older than this many hours are fetched again; a copy last
		/// modified 25 hours ago is stale, one modified 23 hours ago is kept.
		/// </summary>
		private const int MaxFileStoreSettingsAgeHours = 24;

		private readonly IOfflineStore _offlineStore;
		private readonly IWorkOrderSyncService _workOrderSyncService;
		private readonly ISettingsService _settingsService;
		private readonly ISyncNotifier _syncNotifier;
		private readonly ISyncEventsMonitor _syncEventsMonitor;
		private readonly IExpressFeedbackService _expressFeedbackService;
		private readonly IProcessOfflineSyncRecordsCommand _processOfflineSyncRecordsCommand;
		private readonly ISyneDexConnectionService _connectionService;
		private readonly ISaveUserProfileConnectionCommand _saveUserProfileConnectionCommand;
		/// <summary>
		/// Guards _isRunning and _isSyncing so each read and write of the flags happens under one
		/// lock.
		/// </summary>
		private readonly object _syncRoot = new object();
		private bool _isRunning;
		private bool _isSyncing;

		public SyncMonitor(
			IOfflineStore offlineManager,
			IWorkOrderSyncService workOrderSyncService,
			ISettingsService settingsService,
			ISyncNotifier syncNotifier,
			ISyncEventsMonitor eventsMonitor,
			ISaveUserProfileConnectionCommand saveUserProfileCommand,
			IExpressFeedbackService expressFeedbackService,
			IProcessOfflineSyncRecordsCommand processOfflineSyncRecordsCommand,
			ISyneDexConnectionService connectionService,
			ISaveUserProfileConnectionCommand saveUserProfileConnectionCommand
		)
		{
			Check.ArgumentNotNull(offlineManager, "offlineManager");
			Check.ArgumentNotNull(workOrderSyncService, "workOrderSyncService");
			Check.ArgumentNotNull(settingsService, "settingsService");
			Check.ArgumentNotNull(syncNotifier, "syncNotifier");
			Check.ArgumentNotNull(eventsMonitor, "eventsMonitor");
			Check.ArgumentNotNull(saveUserProfileCommand, "saveUserProfileCommand");
			Check.ArgumentNotNull(expressFeedbackService, "expressFeedbackService");
			Check.ArgumentNotNull(processOfflineSyncRecordsCommand, "processOfflineSyncRecordsCommand");
			Check.ArgumentNotNull(connectionService, "connectionService");
			Check.ArgumentNotNull(saveUserProfileConnectionCommand, "saveUserProfileConnectionCommand");

			_offlineStore = offlineManager;
			_workOrderSyncService = workOrderSyncService;
			_settingsService = settingsService;
			_syncNotifier = syncNotifier;
			_syncEventsMonitor = eventsMonitor;
			_expressFeedbackService = expressFeedbackService;
			_processOfflineSyncRecordsCommand = processOfflineSyncRecordsCommand;
			_connectionService = connectionService;
			_saveUserProfileConnectionCommand = saveUserProfileConnectionCommand;
		}

		public bool IsRunning
		{
			get
			{
				lock (_syncRoot)
				{
					return _isRunning;
				}
			}
			private set
			{
				lock (_syncRoot)
				{
					_isRunning = value;
				}
			}
		}

		public bool IsSyncing
		{
			get
			{
				lock (_syncRoot)
				{
					return _isSyncing;
				}
			}
			private set
			{
				lock (_syncRoot)
				{
					SetValue(ref _isSyncing, value, "IsSyncing");
				}
			}
		}

		/// <summary>
		/// Set by Start; CanConnect reads WifiOnly from it and treats a null value as no Wi-Fi
		/// restriction.
		/// </summary>
		public SyncSettings Settings
		{
			get;
			private set;
		}

		public async Task ExecuteSyncAsync(SyncOptions options)
		{
			Check.ArgumentNotNull(options, "syncOptions");

			// A request made while a sync is running returns at once and is not queued.
			if (IsSyncing)
			{
				return;
			}

			Logger.Info("SyncMonitor: Executing Sync");

			try
			{
				IsSyncing = true;

				var results = new Notification();

				results.AddRange(await _offlineStore.ReferenceData.CleanupAsync());

				var userProfile = await _offlineStore.UserProfiles.FetchSingleUserProfileAsync(results);

				var userProfileConnections = await _offlineStore.UserProfileConnections.FetchUserProfileConnectionsAsync(results);

				// Updates each connection's stored ServerVersion from its server before any
				// per-connection sync work starts.
				await SetUserProfileConnectionsServerVersions(userProfileConnections);

				// The key is true only for the last active connection, and true sorts after false,
				// so descending order puts it first; for Ids 3, 5, 7 with last active 5 the order
				// is 5, 3, 7, the rest keeping their stored order.
				foreach (var connection in userProfileConnections?.OrderByDescending(x => x.Id == userProfile.LastActiveConnectionId))
				{
					var operation = new WorkManagerOperation(connection.ToWorkManagerContext());

					// Each connection gets a new token, so a cancellation that does not surface as
					// OperationCanceledException only stops the connection in progress and the
					// loop moves on to the next one.
					CancelSyncToken = new CancellationTokenSource();

					var syncResult = new SyncResult();

					// Start makes the notifier forward to this SyncResult, so the Download, Upload
					// and Fail calls made on _syncNotifier below are recorded in syncResult and
					// HasFailed reflects them.
					_syncNotifier.Start(syncResult);

					await ProcessOfflineSyncRecords(syncResult, operation);

					// Without a connection, only the local record processing above and the save
					// below run for this connection.
					if (await CanConnect(options.ForceSync, operation))
					{
						if (!CancelSyncToken.IsCancellationRequested)
						{
							await DownloadServerChanges(_syncNotifier, operation);
						}

						// Upload runs only when nothing so far has marked syncResult as failed.
						if (!syncResult.HasFailed && !CancelSyncToken.IsCancellationRequested)
						{
							await UploadOfflineChanges(options, _syncNotifier, operation);
						}

						// A second download and record pass bring local data up to date with the
						// server after the upload.
						if (!CancelSyncToken.IsCancellationRequested)
						{
							await DownloadServerChanges(_syncNotifier, operation);

							await ProcessOfflineSyncRecords(syncResult, operation);
						}
					}

					// Runs whether or not the connection could sync; any problems are added to
					// results.
					results.AddRange(await operation.SaveAsync(connection));

					// Complete is raised only for a run that neither failed nor was cancelled;
					// failed and cancelled runs are only logged before the notifier is refreshed.
					if (!syncResult.HasFailed && !CancelSyncToken.IsCancellationRequested)
					{
						Logger.Info("SyncMonitor: Sync completed successfully");

						_syncNotifier.Complete();
					}
					else if (syncResult.HasFailed)
					{
						Logger.Info("SyncMonitor: Sync failed");
					}
					else if (CancelSyncToken.IsCancellationRequested)
					{
						Logger.Info("SyncMonitor: Sync cancelled");
					}

					_syncNotifier.Refresh();
				}
			}
			catch (OperationCanceledException)
			{
				// Cancellation thrown from any step ends the whole loop, so later connections are
				// not synced in this run.
				Logger.Info("SyncMonitor: Sync cancelled");

				_syncNotifier.Cancel();
				_syncNotifier.Refresh();
			}
			catch (Exception ex)
			{
				// Other exceptions are logged and not rethrown, so callers of ExecuteSyncAsync
				// never see them.
				Logger.Error(ex, "SyncMonitor: Unknown error occured");
			}
			finally
			{
				// Runs on every exit path, clearing the flag and publishing a progress event with
				// a null payload.
				IsSyncing = false;

				Messenger.Publish(new SyncProgressEvent(this, new SyncProgressPayload(null)));
			}
		}

		public void RequestSyncCancellation()
		{
			// Does nothing before the first connection creates a token or when cancellation is
			// already requested; only the current connection's token is cancelled.
			if (CancelSyncToken != null && !CancelSyncToken.IsCancellationRequested)
			{
				CancelSyncToken.Cancel();
			}
		}

		public void Start(SyncSettings settings)
		{
			Check.ArgumentNotNull(settings, "settings");

			// A second Start while running is ignored, so the earlier settings stay in place.
			if (IsRunning)
			{
				return;
			}

			IsRunning = true;

			Settings = settings;

			_syncEventsMonitor.Initialize();

			Logger.Info("SyncMonitor: Start [Settings={0}, Connectivity={1}]", Settings.ToString(), NetworkMonitor.Connectivity);
		}

		public void Stop(bool cancelSync = false)
		{
			if (!IsRunning)
			{
				return;
			}

			// Clearing IsRunning makes CanConnect refuse every remaining connection of a sync in
			// progress, even when cancelSync is false.
			IsRunning = false;

			Logger.Info("SyncMonitor: Stop [IsSynching={0}, Cancelling={1}]", IsSyncing, cancelSync);

			_syncEventsMonitor.Dispose();

			// The running sync is cancelled only when one is in progress and the caller asked for
			// it.
			if (IsSyncing & cancelSync)
			{
				RequestSyncCancellation();
			}
		}

		private CancellationTokenSource CancelSyncToken
		{
			get;
			set;
		}

		private INetworkMonitor NetworkMonitor
		{
			get
			{
				return Platform.NetworkMonitor();
			}
		}

		public IAppSettings AppSettings
		{
			get
			{
				return (IAppSettings)Mxp.App.Settings;
			}
		}

		private async Task<bool> CanConnect(bool force, WorkManagerOperation operation)
		{
			var canConnect = false;

			// ForceSync overrides the app-wide SyncOn setting.
			var syncOn = (AppSettings.SyncOn || force);

			Logger.Info("SyncMonitor: Attempting sync for Server: " + operation.Data.ServerUrl + " Connection: " + operation.Data.ServerConnectionName);

			if (syncOn)
			{
				var isUserProfileConnectionValid = operation.Data.UserProfileConnectionValid;

				var isServerReachable = false;

				// Reachability is checked only for a valid profile connection; otherwise
				// authentication errors are saved and canConnect stays false.
				if (isUserProfileConnectionValid)
				{
					isServerReachable = await Platform.NetworkMonitor().IsHostReachableAsync(new Uri(operation.Data.ServerUrl));
				}
				else
				{
					await operation.SaveAuthenticationErrorsAsync();

					Logger.Error("SyncMonitor: Cannot check IshostReachable, does not have an active current user for Server: " + operation.Data.ServerUrl + " Connection: " + operation.Data.ServerConnectionName);
				}

				var wifiAllowed = true;

				var connectivity = NetworkMonitor.Connectivity;

				// With WifiOnly set, a cellular connection gives wifiAllowed false; force still
				// lets the sync run, e.g. ForceSync true on cellular yields true when the server
				// is reachable, the monitor is running and the profile connection is valid.
				if (Settings != null && Settings.WifiOnly)
				{
					wifiAllowed = connectivity == ConnectivityState.ConnectedViaWifiNetwork;
				}

				// All four conditions must hold, including IsRunning, which Stop clears.
				canConnect = (wifiAllowed || force) && isServerReachable && IsRunning && isUserProfileConnectionValid;

				Logger.Info($"SyncMonitor: CanConnect={canConnect} [Allowed={wifiAllowed};IsServerReachable={isServerReachable};ForceSync={force};CurrentUserProfileConnectionValid={isUserProfileConnectionValid};IsSyncing={IsSyncing};IsRunning={IsRunning};Connectivity={wifiAllowed}]");
			}
			else
			{
				Logger.Info("SyncMonitor: Background sync is disabled. Not running sync.");
			}

			// The SyncStarted event is tracked only when the connection will actually sync.
			if (canConnect)
			{
				await Insights.Track("SyncStarted", new Dictionary<string, string> { { "Server", operation.Data.ServerUrl }, { "Cnn", operation.Data.ServerConnectionName } });
			}

			return canConnect;
		}

		private async Task DownloadServerChanges(ISyncResult syncResult, IOperationContext<WorkManagerContext> context)
		{
			Logger.Info("SyncMonitor: Downloading...");

			syncResult.Download();

			var notification = await RefreshServerSettings(context);

			// A settings refresh failure marks the result failed but the server change download
			// still runs.
			if (!notification.IsValid())
			{
				syncResult.Fail(notification);
			}

			// Uses the current connection's token, so RequestSyncCancellation reaches the
			// download.
			await _workOrderSyncService.SyncServerChangesAsync(CancelSyncToken.Token, syncResult, context);

			Logger.Info("SyncMonitor: Download complete");
		}

		private async Task ProcessOfflineSyncRecords(SyncResult syncResult, IOperationContext<WorkManagerContext> operation)
		{
			var commandContext = new ProcessOfflineSyncRecordsCommandContext(operation);

			var result = await _processOfflineSyncRecordsCommand.ExecuteAsync(commandContext);

			// Record processing problems are added to Failures without stopping the sync.
			syncResult.Failures.AddRange(result.Notification);
		}

		private async Task<Notification> RefreshServerSettings(IOperationContext<WorkManagerContext> context)
		{
			Logger.Debug("SyncMonitor: Refresh server settings...Start");

			var results = new Notification();

			var currentSettings = await _offlineStore.Settings.FetchFileStoreSettingsAsync(context.Data.UserProfileConnectionId, results);

			var errors = await _offlineStore.Errors.FetchErrorsAsync(ErrorPathBuilder.ForSettings(context.Data.UserProfileConnectionId), results);

			// Refreshes when no settings are cached, when settings errors were saved earlier, or
			// when the cached copy is older than MaxFileStoreSettingsAgeHours.
			if (currentSettings == null || errors.Count > 0 || (currentSettings.ModifiedOn < SystemTime.UtcNow().AddHours(-MaxFileStoreSettingsAgeHours)))
			{
				// System options are fetched only when the reads above succeeded and the feature
				// check passes for this connection's server version.
				if (results.IsValid() && Mxp.App.Features.CanAddAndEditSpares(context.Data.UserProfileConnectionServerVersion))
				{
					Logger.Debug("syncMonitor: syncMonitor: Refresh server settings - Fetching latest system options");

					var systemOptions = await _expressFeedbackService.FetchSystemOptionsAsync(results, context);

					if (results.IsValid())
					{
						results.AddRange(await _offlineStore.Settings.SaveSystemOptionsAsync(context.Data.UserProfileConnectionId, systemOptions));
					}
				}
				// File store settings are fetched only if every earlier step in this refresh
				// succeeded.
				if (results.IsValid())
				{
					Logger.Debug("syncMonitor: syncMonitor: Refresh server settings - Fetching latest file store settings");

					var fileStoreSettings = await _settingsService.FetchFileStoreSettingsAsync(results, context);

					if (results.IsValid())
					{
						results.AddRange(await _offlineStore.Settings.SaveFileStoreSettingsAsync(context.Data.UserProfileConnectionId, fileStoreSettings));
					}
				}
				// Success clears saved settings errors; failure saves one, which makes the errors
				// check force another refresh on the next sync.
				if (results.IsValid())
				{
					await _offlineStore.Errors.DeleteErrorsAsync(ErrorPathBuilder.ForSettings(context.Data.UserProfileConnectionId), ErrorType.DownloadSave);
				}
				else
				{
					Logger.Error("SyncMonitor: Refresh server settings...ERROR", results.ToString());

					await _offlineStore.Errors.SaveErrorAsync(ErrorPathBuilder.ForSettings(context.Data.UserProfileConnectionId), ErrorType.DownloadSave, results.ToString());
				}
			}
			else
			{
				Logger.Debug("SyncMonitor: Refresh server settings - no refresh needed", results.ToString());
			}

			Logger.Debug("SyncMonitor: Refresh server settings...Done");

			return results;
		}

		private async  Task<Notification> SaveUserProfileConnectionAsync(UserProfileConnection userProfileConnection)
		{
			var result = (await _saveUserProfileConnectionCommand.ExecuteAsync(new SaveUserProfileCommandContext(userProfileConnection, userProfileConnection.IsLoggedIn, userProfileConnection.IsLoggedIn, true, false))).Notification;
			return result;
		}

		private async  Task SetUserProfileConnectionsServerVersions(List<UserProfileConnection> userProfileConnections)
		{
			var connections = new List<SyneDexServerConnection>();
			// A failed fetch for a server URL is logged and that connection keeps its stored
			// version.
			foreach (var connection in userProfileConnections)
			{
				var fetchSucceeded = true;

				try
				{
					connections = await _connectionService.FetchServerConnectionsAsync(connection.ServerUrl);
				}
				catch (Exception)
				{
					fetchSucceeded = false;
				}

				if (!fetchSucceeded)
				{
					Logger.Error("Sync: The Server Url is not a valid connection: {0}", connection.ServerUrl);
				}
				else
				{
					foreach (var serverConnection in connections)
					{
						// Each returned server connection whose ProductVersion differs overwrites
						// ServerVersion and saves, so with several differing entries the last one
						// is what remains.
						if (connection.ServerVersion != serverConnection.ProductVersion)
						{
							connection.ServerVersion = serverConnection.ProductVersion;

							var notification = await SaveUserProfileConnectionAsync(connection);

							if (!notification.IsValid())
							{
								Logger.Error("Sync: The User Profile Connection could not be saved: User Profile Connection Id = {0}, Server Url is {1}", connection.Id, connection.ServerUrl);
							}
						}
					}
				}
			}
		}

		private async Task UploadOfflineChanges(SyncOptions syncOptions, ISyncResult syncResult, IOperationContext<WorkManagerContext> context)
		{
			Logger.Info("SyncMonitor: Uploading...");

			// Documents are uploaded unless SkipDocuments is set.
			var syncDocuments = !syncOptions.SkipDocuments;

			syncResult.Upload();

			var results = new Notification();

			var packages = await _offlineStore.SyncRepositoryMediator.FetchWorkOrderSyncPackagesAsync(context.Data.UserProfileConnectionId, results);

			// If the packages could not be fetched, the result is failed and nothing is uploaded.
			if (results.IsValid())
			{
				await _workOrderSyncService.SyncOfflineChangesAsync(packages.ToList(), syncDocuments, CancelSyncToken.Token, syncResult, context);
			}
			else
			{
				syncResult.Fail(results);
			}

			Logger.Info("SyncMonitor: Upload complete");
		}
	}
}
