/*
 * Signs a user in to a stored user profile connection, or activates it by choosing and confirming
 * a password. Initialise reads optional navigation parameters, and StartAsync then loads the
 * stored connection when an id was supplied. LoginCommand checks the input and then checks that
 * the server can be reached. It then puts the password on the connection, saves it through the
 * injected save command and closes the screen. When this screen was the startup login, it first
 * shows the work list. ForgotPasswordCommand opens the server's onboarding page in a browser. Only
 * the activation, startup-view and make-active flags are written to and read from saved state.
 */
#region Using Directives

using System;
using System.Threading.Tasks;
using MvvmCross.Commands;
using VelnoVel.Core;
using VelnoVel.Core.Validations;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Hints;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.Notifications.Toasts;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.Plugins.Network;
using VelnoVel.Mobile.Plugins.Network.Http;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using System.Globalization;

#endregion

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class LoginViewModel : MxpViewModel
    {

        #region Fields

        /// <summary>
        /// In activation mode the Title and WelcomeText change, and ConfirmPassword must match
        /// Password.
        /// </summary>
        private bool _activateUser;
        /// <summary>
        /// This is set to true only when the loaded connection has no user name.
        /// </summary>
        private bool _canEditUserName;
        private string _confirmPassword;
        private UserProfileConnection _connection;
        /// <summary>
        /// This flag is passed unchanged to the save command context.
        /// </summary>
        private bool _makeThisMyActiveConnection;
        /// <summary>
        /// Resolved from the IoC container on first read unless a monitor was assigned.
        /// </summary>
        private INetworkMonitor _networkMonitor;
        private readonly IOfflineStore _offlineStore;
        private string _password;

        private readonly ISaveUserProfileConnectionCommand _saveCommand;
        /// <summary>
        /// This stays null unless the parameter was supplied, and StartAsync loads a connection
        /// only when it is set.
        /// </summary>
        private int? _userProfileConnectionId;

        #endregion

        #region Construction

        public LoginViewModel(IOfflineStore offlineStore, ISaveUserProfileConnectionCommand saveCommand)
        {
            Check.ArgumentNotNull(offlineStore, nameof(offlineStore));
            Check.ArgumentNotNull(saveCommand, nameof(saveCommand));

            _offlineStore = offlineStore;
            _saveCommand = saveCommand;
            LoginCommand = new MvxAsyncCommand(LoginAsync);
            ForgotPasswordCommand = new MvxAsyncCommand(ForgotPasswordAsync);
        }

        #endregion

        #region Properties

        public bool ActivateUser
        {
            get { return _activateUser; }
            set { SetProperty(ref _activateUser, value); }
        }

        public bool CanEditUserName
        {
            get { return _canEditUserName; }
            set { SetProperty(ref _canEditUserName, value); }
        }

        public string ConfirmPassword
        {
            get { return _confirmPassword; }
            set { SetProperty(ref _confirmPassword, value); }
        }

        /// <summary>
        /// LoginAsync resets StartupViewValue to None after a successful login, so this becomes
        /// false afterwards.
        /// </summary>
        public bool IsStartupUserLogin => StartupViewValue == StartupView.UserProfileLogin;

        public IMvxAsyncCommand LoginCommand { get; }
        public IMvxAsyncCommand ForgotPasswordCommand { get; }

        public INetworkMonitor NetworkMonitor
        {
            get
            {
                if (_networkMonitor == null)
                {
                    _networkMonitor = Mxp.IoC.Resolve<INetworkMonitor>();
                }
                return _networkMonitor;
            }
            set { _networkMonitor = value; }
        }

        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }

        public StartupView StartupViewValue { get; private set; }

        /// <summary>
        /// Both texts are chosen by ActivateUser.
        /// </summary>
        public string Title => ActivateUser ? AppResources.PageActivateUser : AppResources.PageAuthenticateUser;

        public string WelcomeText => ActivateUser ? AppResources.MessageWelcomeChoosePassword : AppResources.MessageWelcomeEnterCredentials;

        public UserProfileConnection UserProfileConnection
        {
            get { return _connection; }
            set { SetProperty(ref _connection, value); }
        }

        #endregion

        #region Methods

        public override void Initialise(IMxpBundle parameters)
        {
            base.Initialise(parameters);

            // Each parameter is optional. A missing key leaves the default: false, the default
            // StartupView, or a null id.
            if (parameters.Data.ContainsKey("ActivateUser"))
            {
                ActivateUser = parameters.Read<bool>("ActivateUser");
            }

            if (parameters.Data.ContainsKey("StartupView"))
            {
                StartupViewValue = parameters.Read<StartupView>("StartupView");
            }

            if (parameters.Data.ContainsKey("UserProfileConnectionId"))
            {
                _userProfileConnectionId = parameters.Read<int>("UserProfileConnectionId");
            }

            if (parameters.Data.ContainsKey("MakeThisMyActiveConnection"))
            {
                _makeThisMyActiveConnection = parameters.Read<bool>("MakeThisMyActiveConnection");
            }
        }

        public override void LoadState(IMxpBundle state)
        {
            base.LoadState(state);
            _makeThisMyActiveConnection = state.Read<bool>("MakeThisMyActiveConnection");
            ActivateUser = state.Read<bool>("ActivateUser");
            StartupViewValue = state.Read<StartupView>("StartupView");
        }

        public override void SaveState(IMxpBundle state)
        {
            base.SaveState(state);
            state.Write("MakeThisMyActiveConnection", _makeThisMyActiveConnection);
            state.Write("StartupView", StartupViewValue);
            state.Write("ActivateUser", ActivateUser);
        }

        public override async Task StartAsync()
        {
            // Without an id, no connection is loaded here.
            if (_userProfileConnectionId != null)
            {
                await LoadExistingUserProfileConnection(_userProfileConnectionId.Value);
            }
        }

        protected override NavigationRequest OnClose()
        {
            // Closing always goes back to the "UserProfileLogin" navigation key.
            return new GoBackNavigationRequest("UserProfileLogin");
        }

        private async Task LoadExistingUserProfileConnection(int userProfileConnectionId)
        {
            Notification notification = new Notification();

            // Fetch errors are reported through the notification. On error an alert is shown and
            // CanEditUserName is left unchanged.
            UserProfileConnection = await _offlineStore.UserProfileConnections.FetchUserProfileConnectionAsync(userProfileConnectionId, notification);
            if (!notification.IsValid())
            {
                await ShowErrorsAlertAsync(notification);
                return;
            }
            // When no connection was found and no error was reported, the method simply stops.
            if (UserProfileConnection == null)
            {
                return;
            }
            // A null or "" user name makes the field editable; a stored name locks it.
            CanEditUserName = string.IsNullOrEmpty(UserProfileConnection.UserName);
        }

        // LoginAsync
        private async Task LoginAsync()
        {

            // Validation runs before the spinner appears, so input errors are shown without
            // progress.
            if (!await ValidateLoginAsync())
            {
                return;
            }

            // The using block disposes the spinner. The unreachable branch dismisses it early so
            // the toast is not shown behind it.
            using (IMxpViewProgressUpdate progress = ShowProgressSpinner(AppResources.MessageLoggingIn))
            {
                if (await ValidateConnectivity())
                {
                    // The password is copied onto the connection only after validation and the
                    // reachability check have both passed.
                    UserProfileConnection.Password = Password;

                    // _makeThisMyActiveConnection comes first, followed by three fixed flags.
                    var commandContext = new SaveUserProfileCommandContext(
                        UserProfileConnection,
                        _makeThisMyActiveConnection,
                        true,
                        false,
                        false);

                    ApplicationCommandResult result = await _saveCommand.ExecuteAsync(commandContext);

                    if (result.Notification.IsValid())
                    {
                        // For the startup login, StartupViewValue is cleared and the work list is
                        // shown before closing.
                        if (StartupViewValue == StartupView.UserProfileLogin)
                        {
                            StartupViewValue = StartupView.None;
                            Mxp.App.NavigationService().ShowWorkListAtStartup(false, false);
                        }
                        Close();
                    }
                    else
                    {
                        await ShowErrorsAlertAsync(result.Notification);
                    }
                }
                else
                {
                    progress.Dismiss();

                    // The toast uses the monitor's host status message for false and stays visible
                    // for the long duration.
                    ToastNotification notification = new ToastNotification(NetworkMonitor.GetHostStatusMessage(false))
                    {
                        Duration = ToastDuration.Long
                    };

                    await ShowToastAsync(notification);                    
                }
            }
        }

        private async Task ForgotPasswordAsync()
        {
            var webBrowserTask = Mxp.IoC.Resolve<IWebBrowserTask>();

            var uri = new Uri(String.Format(CultureInfo.InvariantCulture,
                                            "{0}OnBoarding/Default.aspx?cnn={1}",
                                            UserProfileConnection.ServerUrl.Replace("http:", "https:"),
                                            UserProfileConnection.ServerConnectionName));
            var launchNotification = await webBrowserTask.LaunchUrlAsync(uri.ToString());

            // A failed launch is reported through a notification and shown as an alert titled with
            // WebLinkError.
            if (!launchNotification.IsValid())
            {
                await ShowAlertAsync(launchNotification.ToString(), AppResources.WebLinkError);
            }
        }

        private async Task<bool> ValidateConnectivity()
        {
            // The check makes one reachability probe with no retries, so an unreachable server
            // fails at once.
            return await NetworkMonitor.IsHostReachableAsync(new Uri(UserProfileConnection.ServerUrl),RetrySettings.NoRetry());
        }

        private async Task<bool> ValidateLoginAsync()
        {
            // Errors are collected from a success notification, so a missing name and a missing
            // password are reported together in one alert.
            Notification results = Notification.Success();

            if (string.IsNullOrEmpty(UserProfileConnection.UserName))
            {
                results.Add(new ValidationResult("'UserName' is required", SeverityType.Error) { MemberName = "UserName" });
            }

            if (string.IsNullOrEmpty(Password))
            {
                results.Add(new ValidationResult("'Password' is required", SeverityType.Error) { MemberName = "Password" });
            }

            // The mismatch is checked only in activation mode and only when both earlier checks
            // passed, so missing fields do not also produce a mismatch error.
            if (ActivateUser && results.IsValid() && Password != ConfirmPassword)
            {
                results.Add(new ValidationResult(AppResources.MessagePasswordMismatch, SeverityType.Error) { MemberName = "ConfirmPassword" });
            }

            if (!results.IsValid())
            {
                await ShowErrorsAlertAsync(results);
            }

            // False tells LoginAsync to stop; the alert has already been shown.
            return results.IsValid();
        }

        #endregion
    }
}
