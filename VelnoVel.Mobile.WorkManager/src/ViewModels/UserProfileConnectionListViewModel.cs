/*
 * Backs a list of user profile connections for the active profile, which are loaded from the
 * repository on start and kept current through messenger events for updates and deletes. Selecting
 * a connection flags it IsSelected, records its Id and opens the edit-actions context menu. Each
 * menu change raises a presentation hint that carries the current selection. The menu state and
 * selected Id are saved and restored with the life-cycle state, and after every fetch the stored
 * Id is used to reselect the matching connection from the new list. Other commands navigate to the
 * create, copy and detail screens.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Extensions;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public sealed class UserProfileConnectionListViewModel : MxpListViewModel
    {
        #region Fields ********************************************************

        UserProfileConnectionContextMenu _contextMenu;
        readonly IUserProfileConnectionsRepository _repo;
        UserProfileConnection _selectedUserProfileConnection;
        /// <summary>
        /// Both tokens are created in OnSubscribeEvents and disposed in OnUnsubscribeEvents, so
        /// unsubscribing requires a prior subscribe or the Dispose calls hit null.
        /// </summary>
        MvxSubscriptionToken _userProfileConnectionDeleteToken;
        ObservableCollection<UserProfileConnection> _userProfileConnections;
        MvxSubscriptionToken _userProfileConnectionUpdateToken;

        #endregion

        #region Constructors **************************************************

        public UserProfileConnectionListViewModel(IUserProfileConnectionsRepository repo)
        {
            Check.ArgumentNotNull(repo, nameof(repo));
            _repo = repo;
            AddNewUserProfileConnectionCommand = new MvxCommand(AddNewUserProfileConnection);
            FetchUserProfileConnectionsCommand = new MvxAsyncCommand(FetchUserProfileConnectionsAsync);
            CopyUserProfileConnectionCommand = new MvxCommand<UserProfileConnection>(CopyUserProfileConnection);
            ViewUserProfileConnectionCommand = new MvxCommand<UserProfileConnection>(ViewUserProfileConnection);
            HideActionMenuCommand = new MvxCommand(HideActionMenu);
            SelectUserProfileConnectionCommand = new MvxCommand<UserProfileConnection>(SelectUserProfileConnection);

            // ActiveUserProfileId has no setter, so this value is the one every fetch and every
            // create-connection navigation uses.
            ActiveUserProfileId = 1;
        }

        #endregion

        #region Commands ******************************************************

        public IMvxCommand AddNewUserProfileConnectionCommand { get; }
        public IMvxCommand<UserProfileConnection> CopyUserProfileConnectionCommand { get; set; }
        public IMvxAsyncCommand FetchUserProfileConnectionsCommand { get; }
        public IMvxCommand<UserProfileConnection> ViewUserProfileConnectionCommand { get; }
        public IMvxCommand HideActionMenuCommand { get; set; }
        public IMvxCommand<UserProfileConnection> SelectUserProfileConnectionCommand { get; }

        #endregion

        #region Properties ****************************************************

        public UserProfileConnectionContextMenu ContextMenu
        {
            get => _contextMenu;
            set
            {
                // A hint is raised only when the menu value actually changes. It captures whatever
                // SelectedUserProfileConnection holds at that moment, which is why callers order
                // their assignments around it.
                if (SetProperty(ref _contextMenu, value))
                {
                    ChangePresentation(new UserProfileConnectionContextMenuHint(this, _contextMenu)
                    {
                        UserProfileConnection = SelectedUserProfileConnection
                    });
                }
            }
        }

        int? ActiveUserProfileId { get; }

        public UserProfileConnection SelectedUserProfileConnection
        {
            get => _selectedUserProfileConnection;
            set
            {
                // The old selection is captured before SetProperty overwrites the field, so its
                // IsSelected flag can still be cleared afterwards.
                var prev = _selectedUserProfileConnection;
                if (SetProperty(ref _selectedUserProfileConnection, value))
                {
                    if (prev != null)
                    {
                        prev.IsSelected = false;
                    }

                    if (value != null)
                    {
                        value.IsSelected = true;
                        // A selected connection must have an Id, because .Value throws on a null
                        // Id.
                        SelectedUserProfileConnectionId = value.Id.Value;
                    }
                    else
                    {
                        // Clearing the selection also forgets the Id, so the next fetch will not
                        // reselect anything.
                        SelectedUserProfileConnectionId = null;
                    }
                }
            }
        }

        public ObservableCollection<UserProfileConnection> UserProfileConnections
        {
            get => _userProfileConnections;
            set => SetProperty(ref _userProfileConnections, value);
        }

        int? SelectedUserProfileConnectionId { get; set; }

        #endregion

        #region Life-cycle state *********************************************

        public override void LoadState(IMxpBundle state)
        {
            base.LoadState(state);

            // Assigning the restored menu raises the hint if it differs from the current menu. The
            // selection is still unresolved at this point, because the stored Id is matched to an
            // object only after a fetch.
            ContextMenu = state.Read("ListContextMenu", UserProfileConnectionContextMenu.Hide);
            SelectedUserProfileConnectionId = state.Read<int?>(nameof(SelectedUserProfileConnectionId), null);
        }

        public override void SaveState(IMxpBundle state)
        {
            base.SaveState(state);

            state.Write("ListContextMenu", ContextMenu);
            // The Id is written only when present; on load a missing key falls back to null.
            if (SelectedUserProfileConnectionId != null)
            {
                state.Write(nameof(SelectedUserProfileConnectionId), SelectedUserProfileConnectionId);
            }
        }

        public override async Task StartAsync()
        {
            await FetchUserProfileConnectionsAsync();
        }

        protected override void OnSubscribeEvents()
        {
            base.OnSubscribeEvents();
            _userProfileConnectionUpdateToken = Mxp.Messenger.SubscribeOnMainThread<UserProfileConnectionUpdatedMessageEvent>(
                OnUserProfileConnectionUpdate);

            _userProfileConnectionDeleteToken = Mxp.Messenger.SubscribeOnMainThread<UserProfileConnectionDeletedEvent>(
                OnUserProfileConnectionDelete);
        }

        protected override void OnUnsubscribeEvents()
        {
            base.OnUnsubscribeEvents();
            // Disposing the tokens ends both messenger subscriptions, so update and delete events
            // stop reaching this view model.
            _userProfileConnectionUpdateToken.Dispose();
            _userProfileConnectionDeleteToken.Dispose();
        }

        #endregion

        #region Private members ***********************************************

        void AddNewUserProfileConnection()
        {
            // The cast from int? succeeds because ActiveUserProfileId is always set in the
            // constructor.
            Mxp.App.NavigationService().ShowCreateUserProfileConnection((int)ActiveUserProfileId);
        }

        void CopyUserProfileConnection(UserProfileConnection userProfileConnection)
        {
            Mxp.App.NavigationService().ShowCreateServerConnectionCopiedFromProfile(userProfileConnection);
        }

        async Task FetchUserProfileConnectionsAsync()
        {
            var notification = new Notification();
            var userProfileConnections = await _repo.FetchUserProfileConnectionsAsync((int)ActiveUserProfileId, notification);
            // The collection is replaced wholesale, so objects from an earlier fetch are no longer
            // in the list, including the previously selected one.
            UserProfileConnections = userProfileConnections.AsObservable();

            if (SelectedUserProfileConnectionId != null)
            {
                // Suppose the stored Id is 7. If the new list holds an Id 7, that object becomes
                // selected; if not, FirstOrDefault returns null, and the setter then also clears
                // the stored Id.
                SelectedUserProfileConnection = UserProfileConnections.FirstOrDefault(c => c.Id == SelectedUserProfileConnectionId);
            }
        }

        void HideActionMenu()
        {
            // The menu is hidden before the selection is cleared, so the hint raised here still
            // carries the old selection.
            ContextMenu = UserProfileConnectionContextMenu.Hide;
            SelectedUserProfileConnection = null;
        }

        void SelectUserProfileConnection(UserProfileConnection userProfileConnection)
        {
            // The selection is set first, so the hint raised by the menu change carries it.
            SelectedUserProfileConnection = userProfileConnection;
            ContextMenu = UserProfileConnectionContextMenu.EditActions;
        }

        void OnUserProfileConnectionDelete(UserProfileConnectionDeletedEvent @event)
        {
            // This needs UserProfileConnections to have been loaded. A delete for an Id that is
            // not in the list is ignored.
            var connectionToDelete = UserProfileConnections.FirstOrDefault(x => x.Id == @event.UserProfileConnectionId);
            if (connectionToDelete != null)
            {
                UserProfileConnections.Remove(connectionToDelete);
            }
        }

        void OnUserProfileConnectionUpdate(UserProfileConnectionUpdatedMessageEvent @event)
        {
            // A null list means an update arrived before any fetch had completed; an error alert
            // is shown and the update is dropped.
            if (UserProfileConnections == null)
            {
                ShowAlertAsync(AppResources.AlertInternalError, AlertSeverity.Error);
                return;
            }

            var connectionToModify = UserProfileConnections.FirstOrDefault(x => x.Id == @event.Args.Id);
            if (connectionToModify != null)
            {
                // Removing and reinserting at the same index swaps in the event's object without
                // moving it. For example, a connection with Id 5 at index 2 is replaced by the new
                // instance at index 2.
                var indexOfConnection = UserProfileConnections.IndexOf(connectionToModify);
                UserProfileConnections.Remove(connectionToModify);
                UserProfileConnections.Insert(indexOfConnection, @event.Args);
            }
            else
            {
                // A connection with an Id that is not yet listed is treated as new and appended at
                // the end.
                UserProfileConnections.Add(@event.Args);
            }
        }

        void ViewUserProfileConnection(UserProfileConnection userProfileConnection)
        {
            // The explicit cast requires a non-null Id, the same rule the selection setter relies
            // on.
            Mxp.App.NavigationService().ShowUserProfileConnection((int)userProfileConnection.Id);
        }

        #endregion
    }
}
