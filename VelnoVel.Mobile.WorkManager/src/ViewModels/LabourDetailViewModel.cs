/*
 * Edits one labour entry of a work order: either the entry passed in, or a new one that StartAsync
 * creates and prefills for the active user. Initialise reads the entry and work-order id from the
 * bundle. StartAsync then loads the work order to decide whether editing is allowed. Saving writes
 * the entry to the offline store, and the after-save step closes the screen. A staff member picked
 * on the lookup screen comes back as a messenger event. The context menu follows HasChanges, and
 * each change of menu is pushed to the view as a presentation hint.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using System;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class LabourDetailViewModel : MxpViewModel<WorkTaskLabour>, ILabourDetailViewModel
    {
        private readonly IOfflineStore _offlineStore;
        private bool _canEditLabour;
        /// <summary>
        /// Written only through the ContextMenu setter, so that every real change also sends the
        /// presentation hint.
        /// </summary>
        private LabourDetailsContextMenu _contextMenu;
        private bool _hasErrors;
        private IMvxAsyncCommand _showErrorsCommand;
        /// <summary>
        /// Kept so that OnUnsubscribeEvents removes the same subscription that OnSubscribeEvents
        /// created.
        /// </summary>
        private MvxSubscriptionToken _staffSelectionSubscriptionToken;

        public LabourDetailViewModel(IOfflineStore offlineStore)
        {
            Check.ArgumentNotNull(offlineStore);
            _offlineStore = offlineStore;

            LookupStaffMemberCommand = new MvxCommand(LookupStaffMember);
            SaveLabourCommand = new MvxAsyncCommand(SaveChangesAsync);
            DiscardChangesCommand = new MvxAsyncCommand<bool>(DiscardChangesAsync);
            ShowErrorsCommand = new MvxAsyncCommand(ShowErrors);
        }

        public bool CanEditLabour
        {
            get => _canEditLabour;
            set => SetProperty(ref _canEditLabour, value);
        }

        public LabourDetailsContextMenu ContextMenu
        {
            get => _contextMenu;
            set
            {
                // SetProperty returns true only when the value actually changes, so setting the
                // same menu twice sends a single hint.
                if (SetProperty(ref _contextMenu, value))
                {
                    ChangePresentation(new LabourDetailsContextMenuHint(this, _contextMenu));
                }
            }
        }

        public IMvxAsyncCommand<bool> DiscardChangesCommand { get; }

        public IMvxCommand LookupStaffMemberCommand { get; }

        public IMvxAsyncCommand SaveLabourCommand { get; }

        public bool HasErrors
        {
            get => _hasErrors;
            set => SetProperty(ref _hasErrors, value);
        }

        public IMvxAsyncCommand ShowErrorsCommand
        {
            get => _showErrorsCommand;
            set => SetProperty(ref _showErrorsCommand, value);
        }

        public override void Initialise(IMxpBundle parameters)
        {
            // Model stays null when the bundle holds no "Labour" entry, and StartAsync then builds
            // a new one.
            Model = parameters.Read<WorkTaskLabour>("Labour");
            // Falls back to 0 when the key is missing.
            WorkOrderId = parameters.Read("WorkOrderId", 0);
            if (Model != null)
            {
                // Only an entry passed in can carry errors; a new entry keeps HasErrors false.
                HasErrors = Model.ErrorCount > 0;
            }
        }

        public override void LoadState(IMxpBundle state)
        {
            base.LoadState(state);
            // WorkOrderId is read back under the same key that SaveState writes, so a restored
            // screen fetches the same work order in StartAsync.
            WorkOrderId = state.Read("WorkOrderId", 0);
        }

        public override void SaveState(IMxpBundle state)
        {
            base.SaveState(state);
            state.Write("WorkOrderId", WorkOrderId);
        }

        public override async Task StartAsync()
        {
            var workOrder = await _offlineStore.WorkOrders.FetchWorkOrderAsync(WorkOrderId, true);
            // Editing permission comes from the work order, not from the labour entry itself.
            CanEditLabour = workOrder.CanEditFeedback();
            if (Model == null)
            {
                var userProfileConnection = Mxp.App.State().ActiveUserProfileConnection;
                // A new entry is dated at the work order's completion time, or at the current UTC
                // time if there is none. It is assigned to the active user's staff member, whose
                // description goes into the first name only.
                Model = new WorkTaskLabour
                {
                    PerformedOn = workOrder.CompletedOn ?? SystemTime.UtcNow(),
                    WorkOrderId = WorkOrderId,
                    UserProfileConnectionId = CurrentUserProfileConnectionId,
                    ServerStaffMemberId = userProfileConnection.StaffMemberId,
                    StaffMemberFirstName = userProfileConnection.StaffMemberDescription
                };

                // Marks the new entry as unsaved, so it can be saved without edits, and through
                // OnHasChangesChanged the menu switches to edit actions.
                HasChanges = true;
            }
        }

        public int WorkOrderId { get; private set; }

        /// <summary>
        /// Reading Value on a null Id throws InvalidOperationException.
        /// </summary>
        private int CurrentUserProfileConnectionId => Mxp.App.State().ActiveUserProfileConnection.Id.Value;

        protected override Task<Notification> OnAfterSaveChangesAsync()
        {
            // The screen closes before the success notification is returned to the caller.
            Close();
            return Task.FromResult(Notification.Success());
        }

        protected override NavigationRequest OnClose()
        {
            // Resets the menu to match HasChanges before navigating back.
            UpdateStateRules();
            return new GoBackNavigationRequest("ViewLabourDetails");
        }

        protected override void OnHasChangesChanged()
        {
            UpdateStateRules();
        }

        protected override void OnModelChanged()
        {
            UpdateStateRules();
        }

        protected override async Task<Notification> OnSaveChangesAsync()
        {
            var results = Notification.Success();
            // Messages returned by the store are merged into a success notification, which is
            // returned as the save result.
            results.AddRange(await _offlineStore.WorkTaskLabour.SaveLabourItemOfflineChangeAsync(CurrentUserProfileConnectionId, Model));
            return results;
        }

        protected override void OnSubscribeEvents()
        {
            base.OnSubscribeEvents();
            // The lookup screen publishes this event. Handling it on the main thread keeps model
            // updates on the UI thread.
            _staffSelectionSubscriptionToken = Mxp.Messenger.SubscribeOnMainThread<LookupSelectionEvent<LookupStaffMember>>(
                OnStaffMemberSelected);
        }

        protected override void OnUnsubscribeEvents()
        {
            base.OnUnsubscribeEvents();
            Mxp.Messenger.Unsubscribe<LookupSelectionEvent<LookupStaffMember>>(_staffSelectionSubscriptionToken);
        }

        WorkTaskLabour ILabourDetailViewModel.Model => Model;

        private void AssignSelectedStaffMember(LookupStaffMember staffMember)
        {
            // Both the local id and the server id are copied, so the entry refers to the staff
            // member in both stores.
            Model.StaffMemberId = staffMember.Id;
            Model.ServerStaffMemberId = staffMember.ServerId;
            Model.StaffMemberFirstName = staffMember.FirstName;
            Model.StaffMemberLastName = staffMember.LastName;
        }

        private void LookupStaffMember()
        {
            Mxp.App.NavigationService().ShowLabourStaffLookup();
        }

        private void OnStaffMemberSelected(LookupSelectionEvent<LookupStaffMember> @event)
        {
            AssignSelectedStaffMember(@event.SelectedItem);
        }

        private Task ShowErrors()
        {
            Mxp.App.NavigationService().ShowLabourErrors(Model);
            // The command needs a Task, so a completed one is returned once navigation has been
            // requested.
            return Task.FromResult<object>(null);
        }

        private void UpdateStateRules()
        {
            // Edit actions show only while there are unsaved changes; otherwise the menu is
            // hidden.
            if (HasChanges)
            {
                ContextMenu = LabourDetailsContextMenu.ShowLabourDetailsEditActions;
            }
            else
            {
                ContextMenu = LabourDetailsContextMenu.HideContextMenu;
            }
        }
    }
}
