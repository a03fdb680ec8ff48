/*
 * Drives the navigation drawer: it shows the active user's name and connection, opens the help,
 * settings, shared documents and profile pages, and lets the user switch connection. Drawer labels
 * are filled from App state in StartAsync and refreshed whenever a WorkManagerStateUpdatedEvent
 * arrives. That subscription is opened in OnSubscribeEvents and ended in OnUnsubscribeEvents
 * through a stored token. StartupView comes from the navigation parameters or from restored state,
 * and is saved under the same "StartupView" key. The profile commands and the connection switch
 * hide the drawer after they act by sending a DrawerShowHint.
 */
namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using MvvmCross.Commands;
    using MvvmCross.Plugin.Messenger;
    using VelnoVel.Core;
    using VelnoVel.Mobile.Core;
    using VelnoVel.Mobile.Core.Navigation;
    using VelnoVel.Mobile.Core.Notifications.Alerts;
    using VelnoVel.Mobile.Core.ViewModels;
    using VelnoVel.Mobile.Core.Views;
    using VelnoVel.Mobile.WorkManager.Commands;
    using VelnoVel.Mobile.WorkManager.Events;
    using VelnoVel.Mobile.WorkManager.Hints;
    using VelnoVel.Mobile.WorkManager.Lookups;
    using VelnoVel.Mobile.WorkManager.Models;
    using VelnoVel.Mobile.WorkManager.Repositories;
    using VelnoVel.Mobile.WorkManager.Resources;
    using static VelnoVel.Mobile.Core.Mxp;

    public class MainViewModel : MxpViewModel, IMainViewModel
    {
        /// <summary>
        /// Backs StartupView. It is set from parameters or saved state and persisted by SaveState.
        /// </summary>
        private StartupView _startupView;
        private readonly ISwitchConnectionCommand _switchConnectionCommand;
        /// <summary>
        /// Backs UserProfileConnectionDetails. UpdateDrawerFields sets it to the connection name
        /// followed by its server version in brackets.
        /// </summary>
        private string _userProfileConnectionDetails;
        /// <summary>
        /// Backs UserProfileName. UpdateDrawerFields sets it to the first and last name joined by a
        /// space.
        /// </summary>
        private string _userProfileConnectionName;
        /// <summary>
        /// Kept so that OnUnsubscribeEvents can dispose it and end the messenger subscription made
        /// in OnSubscribeEvents.
        /// </summary>
        private MvxSubscriptionToken _workManagerStateUpdatedToken;
        private readonly IOfflineStore _offlineStore;

        /// <summary>
        /// Each command is bound to one private handler. SwitchConnection uses an async command
        /// because it awaits the store, a prompt and the switch command.
        /// </summary>
        public MainViewModel(
            IOfflineStore offlineStore,
            ISwitchConnectionCommand switchConnectionCommand)
        {
            _offlineStore = offlineStore;

            _switchConnectionCommand = switchConnectionCommand;
            ShowHelpCommand = new MvxCommand(ShowHelp);
            ShowSettingsCommand = new MvxCommand(ShowSettings);
            ShowSharedDocumentsCommand = new MvxCommand(ShowSharedDocuments);
            ShowUserProfileCommand = new MvxCommand(ShowUserProfile);
            ShowUserProfileConnectionsCommand = new MvxCommand(ShowUserProfileConnections);
            ShowUserProfileConnectionCommand = new MvxCommand(ShowUserProfileConnection);
            SwitchConnectionCommand = new MvxAsyncCommand(SwitchConnection);
        }

        public IMvxCommand ShowHelpCommand { get; set; }

        public IMvxCommand ShowSettingsCommand { get; set; }

        public IMvxCommand ShowSharedDocumentsCommand { get; set; }

        public IMvxCommand ShowUserProfileCommand { get; set; }

        public IMvxCommand ShowUserProfileConnectionsCommand { get; set; }

        public StartupView StartupView
        {
            get { return _startupView; }
            set { SetProperty(ref _startupView, value); }
        }

        public IMvxAsyncCommand SwitchConnectionCommand { get; set; }

        /// <summary>
        /// If the parameters have no "StartupView" entry, the value falls back to StartupView.None.
        /// </summary>
        public override void Initialise(IMxpBundle parameters)
        {
            base.Initialise(parameters);

            StartupView = parameters.Read("StartupView", StartupView.None);
        }

        /// <summary>
        /// Reads the same key that SaveState writes, so a restored view gets back its startup view,
        /// or None if nothing was saved.
        /// </summary>
        public override void LoadState(IMxpBundle state)
        {
            base.LoadState(state);

            StartupView = state.Read("StartupView", StartupView.None);
        }

        public override void SaveState(IMxpBundle state)
        {
            base.SaveState(state);

            state.Write("StartupView", StartupView);
        }

        /// <summary>
        /// Fills the drawer labels from the current state before the base start runs. Later changes
        /// arrive through WorkManagerStateUpdatedEvent.
        /// </summary>
        public override Task StartAsync()
        {
            UpdateDrawerFields(
                App.State().ActiveUserProfile,
                App.State().ActiveUserProfileConnection);

            return base.StartAsync();
        }

        public ICommand ShowUserProfileConnectionCommand { get; set; }

        public string UserProfileConnectionDetails
        {
            get { return _userProfileConnectionDetails; }
            set { SetProperty(ref _userProfileConnectionDetails, value); }
        }

        public string UserProfileName
        {
            get { return _userProfileConnectionName; }
            set { SetProperty(ref _userProfileConnectionName, value); }
        }

        protected override NavigationRequest OnClose()
        {
            // Return the user to the work order if that is where they started
            // The drawer lives on various pages so the final view may vary
            return new GoBackNavigationRequest("WorkOrderCollection");
        }

        protected override void OnSubscribeEvents()
        {
            base.OnSubscribeEvents();

            // The handler runs on the main thread, so the bound drawer properties change on the UI
            // thread.
            _workManagerStateUpdatedToken = Messenger.SubscribeOnMainThread<WorkManagerStateUpdatedEvent>(e =>
                OnWorkManagerStateUpdated(e));
        }

        protected override void OnUnsubscribeEvents()
        {
            base.OnUnsubscribeEvents();

            _workManagerStateUpdatedToken.Dispose();
        }

        private void OnWorkManagerStateUpdated(WorkManagerStateUpdatedEvent @event)
        {
            // Takes the new profile and connection from the event's Args, not from App state.
            UpdateDrawerFields(@event.Args.ActiveUserProfile, @event.Args.ActiveUserProfileConnection);
        }

        private void ShowHelp()
        {
            App.NavigationService().ShowHelp();
        }

        private void ShowSettings()
        {
            App.NavigationService().ShowSettings();
        }

        private void ShowSharedDocuments()
        {
            App.NavigationService().ShowSharedDocuments();
        }

        /// <summary>
        /// Unlike help, settings and shared documents, the profile actions also close the drawer
        /// after navigating.
        /// </summary>
        private void ShowUserProfile()
        {
            App.NavigationService().ShowUserProfile();

            ChangePresentation(new DrawerShowHint(this, DrawerShowHintEnum.HideDrawer));
        }

        private void ShowUserProfileConnection()
        {
            // The active connection's Id is cast to int for the navigation call.
            App.NavigationService().ShowUserProfileConnection((int)App.State().ActiveUserProfileConnection.Id);

            ChangePresentation(new DrawerShowHint(this, DrawerShowHintEnum.HideDrawer));
        }

        private void ShowUserProfileConnections()
        {
            App.NavigationService().ShowUserProfileConnections();

            ChangePresentation(new DrawerShowHint(this, DrawerShowHintEnum.HideDrawer));
        }

        /// <summary>
        /// Lists the stored connections by name, lets the user pick one, and runs the switch
        /// command for the current profile and the chosen connection. For example, with connections
        /// [A, B, C], choosing index 1 targets B's Id. If the fetch fails, no prompt is shown and
        /// no switch runs, but the drawer is still hidden.
        /// </summary>
        private async Task SwitchConnection()
        {
            var results = new Notification();

            // The current profile Id is read before any await, so the switch uses the profile that
            // was active when the command started.
            var currentUserProfileId = App.State().ActiveUserProfile.Id.Value;
            int? targetUserProfileConnectionId = null;

            var connections = await _offlineStore.UserProfileConnections.FetchUserProfileConnectionsAsync(results);

            if (results.IsValid())
            {
                var result = await ShowSingleOptionPromptAsync(
                    new SingleOptionPrompt(AppResources.CaptionSelectConnection, connections.Select(x => x.Name).ToList()));

                // A null prompt result returns at once, so the drawer stays open. A cancelled
                // prompt instead falls through, skips the switch and hides the drawer.
                if (result == null)
                {
                    return;
                }

                if (!result.Cancelled)
                {
                    if (result.Index.HasValue)
                    {
                        targetUserProfileConnectionId = connections[result.Index.Value].Id;
                    }
                }
            }

            // The switch runs only when the fetch succeeded and an option was actually picked.
            if (results.IsValid() && targetUserProfileConnectionId.HasValue)
            {
                // Note: Data only updates are not supported between connections
                // since the model is constantly being updated to accommodate changes
                // between releases, e.g the format of the same model, might change
                // from connection release version to another so we can't use the 
                // lastSynchronised timestamps for the target, since the data format might
                // be different.

                var commandResult = await _switchConnectionCommand.ExecuteAsync(
                    new SwitchConnectionCommandContext(
                        currentUserProfileId,
                        targetUserProfileConnectionId.Value));

                // A failed switch is shown as an error alert built from the command's notification
                // text.
                if (!commandResult.Notification.IsValid())
                {
                    await ShowAlertAsync(commandResult.Notification.ToString(), AlertSeverity.Error);
                }
            }

            ChangePresentation(new DrawerShowHint(this, DrawerShowHintEnum.HideDrawer));
        }

        /// <summary>
        /// A null argument leaves its label at the previous value. For example, a connection named
        /// N with ServerVersion V gives "N (V)".
        /// </summary>
        private void UpdateDrawerFields(UserProfile userProfile, UserProfileConnection userProfileConnection)
        {
            if (userProfile != null)
            {
                UserProfileName = $"{userProfile.FirstName} {userProfile.LastName}";
            }

            if (userProfileConnection != null)
            {
                UserProfileConnectionDetails = $"{userProfileConnection.Name} ({userProfileConnection.ServerVersion})";
            }
        }
    }
}
