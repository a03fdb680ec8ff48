/*
 * Drives the screen for adding or editing a user profile's server connection. Initialise copies
 * navigation parameters into fields, and StartAsync then builds a new connection from an
 * activation link, loads a stored connection by id, or both. RefreshServerConnectionsAsync checks
 * the server URL and that the host can be reached, then replaces ServerConnections with the
 * fetched list and reselects an entry by name. The save overrides copy the selected server
 * connection into the model, hand the model to the injected save command, and afterwards close the
 * view and may move on to login. Model and change-state updates are posted to the dispatcher,
 * which sets StateRules.CanChange and the ContextMenu.
 */
using MvvmCross.Commands;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Hints;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.Notifications.Toasts;
using VelnoVel.Mobile.Core.Resources;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.Plugins.Auth.Models;
using VelnoVel.Mobile.Plugins.Auth.Services;
using VelnoVel.Mobile.Plugins.Network;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Links;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.Sync;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
  public class UserProfileConnectionViewModel : MxpViewModel<UserProfileConnection>, IUserProfileConnectionViewModel
  {
    #region Member Variables

    /// <summary>
    /// True only when an activation link with a non-null activation code was passed in. It is kept
    /// across SaveState/LoadState and passed to the login navigation after a save in the startup
    /// flow.
    /// </summary>
    private bool _activateUser;
    /// <summary>
    /// Consumed by StartAsync and set to null once LoadNewUserProfileFromActivationLink has
    /// finished with it.
    /// </summary>
    private ActivateUserLink _activateUserLink;
    private readonly ISyneDexConnectionService _connectionService;
    private UserProfileConnectionContextMenu _contextMenu;
    private bool _hasErrors;
    /// <summary>
    /// Passed unchanged into the save command context in OnSaveChangesAsync.
    /// </summary>
    private bool _makeThisMyActiveConnection;
    /// <summary>
    /// Resolved lazily from Mxp.IoC by the NavigationSerializer getter unless a value is assigned
    /// first.
    /// </summary>
    private INavigationSerializer _navigationSerializer;
    private INetworkMonitor _networkMonitor;
    private readonly IOfflineStore _offlineStore;
    private ObservableCollection<SyneDexServerConnection> _syneDexServerConnections;
    private readonly ISaveUserProfileConnectionCommand _saveCommand;
    private SyneDexServerConnection _selectedServerConnection;
    private IMvxAsyncCommand _showErrorsCommand;
    private UserProfileConnectionStateRules _stateRules;
    private readonly ISyncMonitor _syncMonitor;
    /// <summary>
    /// Nullable so StartAsync can tell editing an existing connection from adding one. It gets a
    /// value whenever the UserProfileConnectionId key is present, even if the stored value reads as
    /// the default 0.
    /// </summary>
    private int? _userProfileConnectionId;
    /// <summary>
    /// Stays 0 when no UserProfileId parameter was supplied. It is also copied into a model built
    /// from an activation link.
    /// </summary>
    private int _userProfileId;
    #endregion

    public UserProfileConnectionViewModel(ISyneDexConnectionService connectionService, IOfflineStore offlineStore,
        ISaveUserProfileConnectionCommand saveCommand, ISyncMonitor syncMonitor)
    {
      // Each required service is checked before being stored. The network monitor and navigation
      // serializer are resolved later instead of being injected.
      Check.ArgumentNotNull(connectionService, "connectionService");
      Check.ArgumentNotNull(offlineStore, "offlineStore");
      Check.ArgumentNotNull(saveCommand, "saveCommand");
      Check.ArgumentNotNull(syncMonitor, "syncMonitor");
      _connectionService = connectionService;
      _offlineStore = offlineStore;
      _saveCommand = saveCommand;
      _syncMonitor = syncMonitor;
      
      // The CanExecute predicate reads IsBusyRefreshing. RefreshServerConnectionsAsync also
      // returns early on its own while a refresh is running.
      RefreshServerConnectionsCommand = new MvxAsyncCommand(RefreshServerConnectionsAsync, () => !IsBusyRefreshing);
      SaveUserProfileConnectionCommand = new MvxAsyncCommand(SaveChangesAsync);
      DiscardChangesCommand = new MvxAsyncCommand<bool>(DiscardChangesAsync);
      // Next and Save both run the base SaveChangesAsync, so they share the same before/save/after
      // hooks.
      NextCommand = new MvxAsyncCommand(SaveChangesAsync);
      DeleteUserProfileConnectionCommand = new MvxAsyncCommand(DeleteUserProfileConnectionAsync);
      ShowHelpCommand = new MvxCommand(ShowHelp);
      ShowUserProfileLoginCommand = new MvxCommand(ShowUserProfileLogin);

      // Assigned through the property so that bindings receive a change notification.
      StateRules = new UserProfileConnectionStateRules();
    }

    #region Properties

    public bool HasErrors
    {
      get
      {
        return _hasErrors;
      }
      set
      {
        SetProperty(ref _hasErrors, value);
      }
    }

    public IMvxAsyncCommand ShowErrorsCommand
    {
      get => _showErrorsCommand;
      set => SetProperty(ref _showErrorsCommand, value);
    }
    #endregion

    #region Startup
    /// <summary>
    /// Each key is read only when it is present, so a missing key leaves the field at its default.
    /// A model is created here only when UserProfileId is supplied.
    /// </summary>
    public override void Initialise(IMxpBundle parameters)
    {
      base.Initialise(parameters);

      if (parameters.Data.ContainsKey("StartupView"))
      {
        StartupViewValue = parameters.Read("StartupView", StartupView.None);
      }

      if (parameters.Data.ContainsKey("MakeThisMyActiveConnection"))
      {
        _makeThisMyActiveConnection =
            parameters.Read("MakeThisMyActiveConnection", false);
      }

      if (parameters.Data.ContainsKey("UserProfileConnectionId"))
      {
        _userProfileConnectionId = parameters.Read("UserProfileConnectionId", 0);
      }

      if (parameters.Data.ContainsKey("UserProfileId"))
      {
        _userProfileId = parameters.Read("UserProfileId", 0);

        // Starts a new model with only the profile id and server URL. StartAsync replaces it if an
        // activation link or an existing connection id is loaded.
        UserProfileConnection = new UserProfileConnection()
        {
          UserProfileId = _userProfileId,
          ServerUrl = parameters.Read<string>("ServerUrl", null)
        };
      }

      if (parameters.Data.ContainsKey("ActivateUserLink"))
      {
        _activateUserLink = parameters.Read<ActivateUserLink>("ActivateUserLink");

        _activateUser = _activateUserLink?.ActivationCode != null;
      }
    }

    /// <summary>
    /// Restores only the four values written by SaveState. This override doesn't restore the
    /// connection id or the activation link.
    /// </summary>
    public override void LoadState(IMxpBundle state)
    {
      base.LoadState(state);

      _makeThisMyActiveConnection = state.Read("MakeThisMyActiveConnection", false);
      _activateUser = state.Read("ActivateUser", false);
      StartupViewValue = state.Read(
          "StartupView", StartupView.None);
      // Set through the property, so a restored value that differs from the current one also sends
      // the context-menu presentation hint.
      ContextMenu = state.Read("UserProfileConnectionContextMenu",
          UserProfileConnectionContextMenu.Hide);
    }

    public override void SaveState(IMxpBundle state)
    {
      base.SaveState(state);

      state.Write("MakeThisMyActiveConnection", _makeThisMyActiveConnection);
      state.Write("ActivateUser", _activateUser);
      state.Write("StartupView", StartupViewValue);
      state.Write("UserProfileConnectionContextMenu", ContextMenu);
    }

    /// <summary>
    /// Both branches can run. For example, with both a link and an id present, the link is loaded
    /// first and the stored connection then replaces that model and adds a second entry to
    /// ServerConnections.
    /// </summary>
    public override async Task StartAsync()
    {
      if (_activateUserLink is not null)
      {
        await LoadNewUserProfileFromActivationLink(_activateUserLink);
      }

      if (_userProfileConnectionId.HasValue)
      {
        await LoadExistingUserProfileConnection(_userProfileConnectionId.Value);
      }
    }

    #endregion

    public UserProfileConnectionContextMenu ContextMenu
    {
      get
      {
        return _contextMenu;
      }
      set
      {
        // SetProperty's result means the hint is sent only when the menu value actually changes.
        if (SetProperty(ref _contextMenu, value))
        {
          ChangePresentation(new UserProfileConnectionContextMenuHint(this, _contextMenu));
        }
      }
    }

    public IMvxAsyncCommand DeleteUserProfileConnectionCommand
    {
      get; private set;
    }

    public IMvxAsyncCommand<bool> DiscardChangesCommand
    {
      get;
    }

    /// <summary>
    /// True only in the startup add flow. Title and OnAfterSaveChangesAsync depend on it, and it
    /// becomes false once StartupViewValue moves to UserProfileLogin.
    /// </summary>
    public bool IsAddUserProfileConnection
    {
      get
      {
        return StartupViewValue == StartupView.UserProfileConnection;
      }
    }

    public IMvxAsyncCommand NextCommand
    {
      get;
    }

    public IMvxAsyncCommand RefreshServerConnectionsCommand
    {
      get;
    }

    public IMvxAsyncCommand SaveUserProfileConnectionCommand
    {
      get;
    }

    public IMvxCommand ShowHelpCommand
    {
      get;
    }

    public IMvxCommand ShowUserProfileLoginCommand
    {
      get;
      set;
    }

    public StartupView StartupViewValue
    {
      get; private set;
    }

    public string Title
    {
      get
      {
        return
            IsAddUserProfileConnection ? AppResources.LabelAddConnection : AppResources.LabelConnection;
      }
    }

    public UserProfileConnection UserProfileConnection
    {
      get
      {
        return Model;
      }
      set
      {
        Model = value;
      }
    }

    public IMvxAsyncCommand FinishCommand
    {
      get; private set;
    }

    public bool IsBusyRefreshing
    {
      get; set;
    }

    public INavigationSerializer NavigationSerializer
    {
      get
      {
        if (_navigationSerializer is null)
          _navigationSerializer = Mxp.IoC.Resolve<INavigationSerializer>();

        return _navigationSerializer;
      }
      set
      {
        _navigationSerializer = value;
      }
    }

    public INetworkMonitor NetworkMonitor
    {
      get
      {
        if (_networkMonitor is null)
          _networkMonitor = Mxp.IoC.Resolve<INetworkMonitor>();

        return _networkMonitor;
      }
      set
      {
        _networkMonitor = value;
      }
    }

    public SyneDexServerConnection SelectedServerConnection
    {
      get
      {
        return _selectedServerConnection;
      }
      set
      {
        SetProperty(ref _selectedServerConnection, value);
      }
    }

    public ObservableCollection<SyneDexServerConnection> ServerConnections
    {
      get
      {
        if (_syneDexServerConnections is null)
        {
          _syneDexServerConnections = new ObservableCollection<SyneDexServerConnection>();
        }
        return _syneDexServerConnections;
      }
      set
      {
        SetProperty(ref _syneDexServerConnections, value);
      }
    }

    /// <summary>
    /// True only outside any startup flow, when there is no model or the model has been saved (it
    /// has an Id), and while the edit menu is hidden. ShowLogon uses the same test.
    /// </summary>
    public bool ShowDelete
    {
      get
      {
        return
            StartupViewValue == StartupView.None && (
            UserProfileConnection == null || UserProfileConnection.Id != null) &&
            ContextMenu == UserProfileConnectionContextMenu.Hide;
      }
    }

    public bool ShowLogon
    {
      get
      {
        return
            StartupViewValue == StartupView.None && (
            UserProfileConnection == null || UserProfileConnection.Id != null) &&
            ContextMenu == UserProfileConnectionContextMenu.Hide;
      }
    }

    public bool ShowSave
    {
      get
      {
        return ContextMenu == UserProfileConnectionContextMenu.EditActions;
      }
    }

    public UserProfileConnectionStateRules StateRules
    {
      get
      {
        return _stateRules;
      }
      set
      {
        SetProperty(ref _stateRules, value);
      }
    }

    /// <summary>
    /// On Android the view closes before any login navigation and on iOS after it. In the startup
    /// flow, StartupViewValue switches to UserProfileLogin and login opens with the saved
    /// connection's Id, so the save must have assigned one.
    /// </summary>
    protected override Task<Notification> OnAfterSaveChangesAsync()
    {
      if (Mxp.App.Platform == Core.Platform.PlatformMoniker.Android)
      {
        Close();
      }

      if (StartupViewValue == StartupView.UserProfileConnection)
      {
        StartupViewValue = StartupView.UserProfileLogin;
        Mxp.App.NavigationService().ShowUserProfileLoginAtStartup(UserProfileConnection.Id.Value, false, _activateUser);
      }

      if (Mxp.App.Platform == Core.Platform.PlatformMoniker.iOS)
      {
        Close();
      }

      return base.OnAfterSaveChangesAsync();
    }

    protected override Task<Notification> OnBeforeSaveChangesAsync()
    {
      if (SelectedServerConnection is not null)
      {
        UserProfileConnection.ServerVersion = SelectedServerConnection.ProductVersion;
        UserProfileConnection.ServerConnectionName = SelectedServerConnection.Name;
        if (SelectedServerConnection.UrlLink is not null)
        {
          UserProfileConnection.ConnectionUrl = SelectedServerConnection.UrlLink;
        }

        if (UserProfileConnection.ServerUrl is not null &&
            !UserProfileConnection.ServerUrl.EndsWith("/", StringComparison.OrdinalIgnoreCase))
        {
          UserProfileConnection.ServerUrl += '/';
        }
      }

      return base.OnBeforeSaveChangesAsync();
    }

    /// <summary>
    /// The menu is hidden before the go-back request is returned.
    /// </summary>
    protected override NavigationRequest OnClose()
    {
      ContextMenu = UserProfileConnectionContextMenu.Hide;
      return new GoBackNavigationRequest("UserProfileConnection");
    }

    /// <summary>
    /// After a successful discard, a connection that was never saved and isn't part of a startup
    /// flow closes the view. Saved connections stay open.
    /// </summary>
    protected override async Task<bool> OnDiscardChangesAsync()
    {
      var result = await base.OnDiscardChangesAsync();

      if (result)
      {
        if (UserProfileConnection.Id == null &&
            StartupViewValue == StartupView.None)
        {
          Close();
        }
      }

      return result;
    }

    protected override void OnHasChangesChanged()
    {
      UpdateStateRules();
    }

    /// <summary>
    /// UserProfileConnection wraps Model, so its change is raised explicitly before the state rules
    /// are recalculated.
    /// </summary>
    protected override void OnModelChanged()
    {
      OnPropertyChanged(nameof(UserProfileConnection));
      UpdateStateRules();
    }

    protected override async Task<Notification> OnSaveChangesAsync()
    {
      var saveCommandResult = await _saveCommand.ExecuteAsync(new SaveUserProfileCommandContext(UserProfileConnection, _makeThisMyActiveConnection, false));

      return saveCommandResult.Notification;
    }

    /// <summary>
    /// Refuses to delete the active connection or to delete while syncing, and shows an alert in
    /// either case. Otherwise it asks for confirmation and deletes by Id.Value, so the connection
    /// must already be saved; ShowDelete hides the action for unsaved models.
    /// </summary>
    private async Task DeleteUserProfileConnectionAsync()
    {
      if (Mxp.App.State().ActiveUserProfileConnection?.Id == UserProfileConnection.Id)
      {
        await ShowErrorsAlertAsync(new[] { AppResources.AlertDeleteCurrentConnection });
        return;
      }

      if (_syncMonitor.IsSyncing)
      {
        await ShowErrorsAlertAsync(new[] { AppResources.AllertConnectionIsSyncing });
        return;
      }

      var confirmationResult = await ShowConfirmationAsync(AppResources.AlertDeleteConnectionConfirmation, AppResources.ButtonDelete, ConfirmationButton.OkCancel);

      if (confirmationResult == ConfirmationButtonResult.Ok)
      {
        var notification = await _offlineStore.UserProfileConnections.DeleteUserProfileConnectionAsync(UserProfileConnection.Id.Value);

        // Closes on success. An invalid notification is shown as an error alert and the view stays
        // open.
        if (notification.IsValid())
        {
          Close();
        }
        else
        {
          await ShowErrorsAlertAsync(notification);
        }
      }
    }

    /// <summary>
    /// Builds a single server-connection entry from the stored name and version, so the picker
    /// shows the current choice without any network fetch.
    /// </summary>
    private async Task LoadExistingUserProfileConnection(int userProfileConnectionId)
    {
      var notification = new Notification();
      var userProfileConnection = await _offlineStore.UserProfileConnections.FetchUserProfileConnectionAsync(userProfileConnectionId, notification);

      var syneDexServerConnection = new SyneDexServerConnection()
      {
        Name = userProfileConnection.ServerConnectionName,
        ProductVersion = userProfileConnection.ServerVersion
      };

      ServerConnections.Add(syneDexServerConnection);
      SelectedServerConnection = syneDexServerConnection;

      UserProfileConnection = userProfileConnection;
    }

    /// <summary>
    /// Seeds the list with one entry named after the link's connection, fills a new model from the
    /// link, then refreshes. The refresh replaces the list and reselects the entry whose name
    /// matches the seeded one, ignoring case, or falls back to the first.
    /// </summary>
    private async Task LoadNewUserProfileFromActivationLink(ActivateUserLink link)
    {
      if (link is not null)
      {
        var serverConnection = new SyneDexServerConnection()
        {
          Name = link.Connection,
          ProductVersion = null,
        };

        ServerConnections.Add(serverConnection);
        SelectedServerConnection = serverConnection;

        UserProfileConnection = new UserProfileConnection();
        UserProfileConnection.Name = link.ConnectionName;
        UserProfileConnection.UserName = link.User;
        UserProfileConnection.UserProfileId = _userProfileId;
        UserProfileConnection.ServerUrl = link.ServerUrl;
        UserProfileConnection.ServerConnectionName = link.Connection;

        await RefreshServerConnectionsAsync();
        _activateUserLink = null;
      }
    }

    private async Task RefreshServerConnectionsAsync()
    {
      if (IsBusyRefreshing)
        return;

      // An empty URL returns quietly without an alert and without setting the busy flag.
      if (string.IsNullOrEmpty(UserProfileConnection.ServerUrl))
      {
        await Task.FromResult((Notification)null);
        return;
      }

      // The finally block resets the flag on every exit path, including the early returns for an
      // invalid URL or a failed fetch.
      IsBusyRefreshing = true;
      try
      {
        // Only absolute URIs pass. For example, "host.example" with no scheme fails and shows the
        // invalid URL alert.
        if (!Uri.TryCreate(UserProfileConnection.ServerUrl, UriKind.Absolute, out Uri result))
        {
          await ShowAlertAsync(AppResources.AlertInvalidUrl, CoreResources.AlertErrorTitle);
          return;
        }

        if (!UserProfileConnection.ServerUrl.EndsWith("/", StringComparison.Ordinal))
        {
          UserProfileConnection.ServerUrl = UserProfileConnection.ServerUrl.TrimEnd() + '/';
        }

        // Uses a single reachability check with no retries. An unreachable host shows a long toast
        // and leaves the list and the selection unchanged.
        if (await ValidateConnectivity())
        {
          using (IMxpViewProgressUpdate viewProgress = ShowProgressSpinner(AppResources.MessageFetchServerConnections))
          {
            ServerConnections.Clear();

            // The current selection is remembered before the list is cleared, so it can be
            // restored by name after the fetch.
            var current = SelectedServerConnection;

            SelectedServerConnection = null;

            var fetchSucceeded = true;

            IList<SyneDexServerConnection> connections = new List<SyneDexServerConnection>();

            // Any exception from the fetch counts as failure. The list has already been cleared
            // and the selection set to null, so both stay empty.
            try
            {
              connections = await _connectionService.FetchServerConnectionsAsync(UserProfileConnection.ServerUrl);
            }
            catch (Exception)
            {
              fetchSucceeded = false;
            }


            if (!fetchSucceeded)
            {
              // The spinner is dismissed before the alert appears, so the alert isn't shown under
              // it.
              viewProgress.Dismiss();

              Mxp.Logger.Error("Auth: The Server Url is not a valid connection: {0}", UserProfileConnection.ServerUrl);
              await ShowAlertAsync(AppResources.MessageInvalidServerUrl, AlertSeverity.Information);
              return;
            }

            ChangePresentation(new HideKeyboardHint(this));

            foreach (var connection in connections)
            {
              ServerConnections.Add(connection);
            }

            // An empty result leaves SelectedServerConnection null. Otherwise a case-insensitive
            // name match with the previous selection wins, and the first entry is the fallback.
            if (ServerConnections.Any())
            {
              var matchedConnection = ServerConnections.FirstOrDefault(x => String.Compare(x.Name, current?.Name, StringComparison.OrdinalIgnoreCase) == 0);
              SelectedServerConnection = matchedConnection ?? ServerConnections[0];
            }
          }
        }
        else
        {
          var toastNotification = new ToastNotification(NetworkMonitor.GetHostStatusMessage(false))
          {
            Duration = ToastDuration.Long
          };

          await ShowToastAsync(toastNotification);
        }
      }
      finally
      {
        IsBusyRefreshing = false;
      }
    }

    private void ShowHelp()
    {
      Mxp.App.NavigationService().ShowHelpPage(HelpPage.GettingStarted, HelpPageMode.GeneralUse);
    }

    private void ShowUserProfileLogin()
    {
      if (UserProfileConnection?.Id is not null)
      {
        Mxp.App.NavigationService().ShowUserProfileLogin(UserProfileConnection.Id.Value);
      }
    }

    /// <summary>
    /// Posted to the dispatcher. CanChange is true only for an unsaved connection (no Id). Outside
    /// the startup add flow, pending changes show the edit actions and no changes hide the menu.
    /// </summary>
    private void UpdateStateRules()
    {
      Mxp.Dispatcher.BeginInvoke(delegate
      {
        StateRules.CanChange = UserProfileConnection.Id == null;

        if (StartupViewValue != StartupView.UserProfileConnection)
        {
          if (HasChanges)
            ContextMenu = UserProfileConnectionContextMenu.EditActions;
          else
            ContextMenu = UserProfileConnectionContextMenu.Hide;
        }

      });
    }

    /// <summary>
    /// new Uri is safe to call here because RefreshServerConnectionsAsync has already passed
    /// Uri.TryCreate on the same URL.
    /// </summary>
    private async Task<bool> ValidateConnectivity()
    {
      return await NetworkMonitor.IsHostReachableAsync(new Uri(UserProfileConnection.ServerUrl), RetrySettings.NoRetry());
    }
  }
}
