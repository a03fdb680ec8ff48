/*
 * Loads one work order from the offline store as the base view model's Model and flags whether it
 * has stored errors. Each lookup command first subscribes to its completed event through
 * SubscribeLookupCompleted, then opens the lookup. The first result writes the picked server id,
 * code and description into WorkOrder. The base class tracks those edits as HasChanges, which
 * OnHasChangesChanged turns into the context menu and a presentation hint; saving ends in
 * OnSaveChangesAsync. The failed component is looked up by asset, and the other four lookups are
 * filtered by the picked failed component.
 */
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    /// <summary>
    /// Failure analysis of one work order ("ViewFailureAnalysis", WorkOrderId): the failed
    /// component, failure type, failure, root cause and repair type are picked from lookups and
    /// saved to the offline store; the edit actions show while there are unsaved picks.
    /// </summary>
    public class FailureAnalysisViewModel : MxpViewModel<WorkOrder>, IFailureAnalysisViewModel
    {
        private readonly IOfflineStore _offlineStore;

        private FailureAnalysisContextMenu _contextMenu;
        private bool _hasErrors;
        /// <summary>
        /// Shared by all five lookups, so at most one lookup result is awaited at a time.
        /// </summary>
        private MvxSubscriptionToken _lookupCompletedToken;

        public FailureAnalysisViewModel(IOfflineStore offlineStore)
        {
            Check.ArgumentNotNull(offlineStore, nameof(offlineStore));

            _offlineStore = offlineStore;
            // Neither command has a can-execute check; a save on an order that can no longer be
            // edited is refused in OnSaveChangesAsync.
            DiscardFailureAnalysisCommand = new MvxAsyncCommand<bool>(DiscardChangesAsync);
            SaveFailureAnalysisCommand = new MvxAsyncCommand(SaveChangesAsync);
            ShowErrorsCommand = new MvxAsyncCommand(ShowErrorsAsync);

            // The component list comes from the work order's asset, so it needs an asset known to
            // the server.
            LookupFailedComponentCommand = new MvxCommand(LookupFailedComponent, () => CanEditFeedback && WorkOrder.ServerAssetId.HasValue);
            // CanEditFeedback is false when there is no work order, so these commands stay
            // disabled until StartAsync loads one.
            LookupFailureTypeCommand = new MvxCommand(LookupFailureType, () => CanEditFeedback);
            LookupFailureCommand = new MvxCommand(LookupFailure, () => CanEditFeedback);
            LookupRootCauseCommand = new MvxCommand(LookupRootCause, () => CanEditFeedback);
            LookupRepairTypeCommand = new MvxCommand(LookupRepairType, () => CanEditFeedback);
        }

        #region Properties

        /// <summary>
        /// False until a work order is loaded.
        /// </summary>
        public bool CanEditFeedback => WorkOrder?.CanEditFeedback() ?? false;

        /// <summary>
        /// Setting a different value also sends a presentation hint so the view can swap its menu.
        /// </summary>
        public FailureAnalysisContextMenu ContextMenu
        {
            get => _contextMenu;
            set
            {
                if (SetProperty(ref _contextMenu, value))
                {
                    // The hint carries the current WorkOrder along with the menu.
                    ChangePresentation(new FailureAnalysisContextMenuHint(this, _contextMenu) { WorkOrder = WorkOrder });
                }
            }
        }

        public IMvxAsyncCommand<bool> DiscardFailureAnalysisCommand { get; }

        public bool HasErrors
        {
            get => _hasErrors;
            set => SetProperty(ref _hasErrors, value);
        }

        public IMvxCommand LookupFailedComponentCommand { get; }
        public IMvxCommand LookupFailureCommand { get; }
        public IMvxCommand LookupFailureTypeCommand { get; }
        public IMvxCommand LookupRepairTypeCommand { get; }
        public IMvxCommand LookupRootCauseCommand { get; }

        public IMvxAsyncCommand SaveFailureAnalysisCommand { get; }

        public IMvxAsyncCommand ShowErrorsCommand { get; }

        public WorkOrder WorkOrder
        {
            // WorkOrder is the base Model; OnModelChanged raises its property change.
            get => Model;
            set => Model = value;
        }

        private int WorkOrderId { get; set; }

        #endregion

        #region Life cycle

        public override void Initialise(IMxpBundle parameters)
        {
            base.Initialise(parameters);

            // 0 when navigation gave no id.
            WorkOrderId = parameters.Read("WorkOrderId", 0);
        }

        public override void LoadState(IMxpBundle state)
        {
            base.LoadState(state);

            // Keeps the navigation id when the saved state has none.
            WorkOrderId = state.Read("WorkOrderId", WorkOrderId);
        }

        public override void SaveState(IMxpBundle state)
        {
            base.SaveState(state);

            state.Write("WorkOrderId", WorkOrderId);
        }

        public override async Task StartAsync()
        {
            await base.StartAsync();

            // A missing order leaves WorkOrder null: the lookup commands stay disabled and
            // HasErrors stays false.
            WorkOrder = await _offlineStore.WorkOrders.FetchWorkOrderAsync(WorkOrderId, true);

            if (WorkOrder != null)
            {
                var results = new Notification();
                var errorCount = await _offlineStore.Errors.FetchWorkOrderErrorCountAsync(WorkOrderId, results);
                // A failed count fetch or a null result counts as no errors.
                HasErrors = results.IsValid() && errorCount?.ErrorCount > 0;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // A lookup still open at this point has no handler left to apply its result.
                _lookupCompletedToken?.Dispose();
            }

            base.Dispose(disposing);
        }

        protected override NavigationRequest OnClose()
        {
            // Closing goes back by this screen's route name.
            return new GoBackNavigationRequest("ViewFailureAnalysis");
        }

        #endregion

        #region Overrides of MxpViewModel<WorkOrder>

        protected override void OnHasChangesChanged()
        {
            // Unsaved edits show the work order edit actions; with no changes the menu is hidden.
            ContextMenu = HasChanges ? FailureAnalysisContextMenu.ShowWorkOrderEditActions : FailureAnalysisContextMenu.HideContextMenu;
        }

        protected override void OnModelChanged()
        {
            OnPropertyChanged(nameof(WorkOrder));
            // CanEditFeedback is computed from the order, so its change is raised by hand, and the
            // lookup commands re-read it.
            OnPropertyChanged(nameof(CanEditFeedback));

            LookupFailedComponentCommand.RaiseCanExecuteChanged();
            LookupFailureTypeCommand.RaiseCanExecuteChanged();
            LookupFailureCommand.RaiseCanExecuteChanged();
            LookupRootCauseCommand.RaiseCanExecuteChanged();
            LookupRepairTypeCommand.RaiseCanExecuteChanged();
        }

        protected override async Task<Notification> OnSaveChangesAsync()
        {
            // Checked again at save time: if feedback is no longer editable, nothing is written
            // and the failure message is returned.
            if (!WorkOrder.CanEditFeedback())
            {
                return Notification.Failure(AppResources.WorkOrderChangesNotAllowed);
            }

            // Saves the whole order, including every picked field, under its user profile
            // connection.
            return await _offlineStore.WorkOrders.SaveOfflineWorkOrderAsync(WorkOrder.UserProfileConnectionId, WorkOrder);
        }

        #endregion

        #region Methods

        private void LookupFailedComponent()
        {
            SubscribeLookupCompleted<AssetComponentLookupCompletedEvent>(e =>
            {
                WorkOrder.FailedComponentServerId = e.Args.Item.ServerId;
                WorkOrder.FailedComponentCode = e.Args.Item.Code;
                WorkOrder.FailedComponentDescription = e.Args.Item.Description;
            });
            // ServerAssetId has a value here because the command's can-execute requires it.
            Mxp.App.NavigationService().ShowAssetComponentLookup(WorkOrder.ServerAssetId.Value);
        }

        private void LookupFailure()
        {
            SubscribeLookupCompleted<FailureLookupCompletedEvent>(e =>
            {
                WorkOrder.FailureServerId = e.Args.Item.ServerId;
                WorkOrder.FailureCode = e.Args.Item.Code;
                WorkOrder.FailureDescription = e.Args.Item.Description;
            });
            // Failures are filtered by the picked failed component and failure type.
            Mxp.App.NavigationService().ShowFailureLookup(WorkOrder.FailedComponentServerId, WorkOrder.FailureTypeServerId);
        }

        /// <summary>
        /// Failures are looked up by failure type, so a failure of another type is cleared.
        /// </summary>
        private void LookupFailureType()
        {
            SubscribeLookupCompleted<FailureTypeLookupCompletedEvent>(e =>
            {
                // For example, with type A and a failure of type A saved, picking type B clears
                // the failure, while picking A again keeps it.
                if (WorkOrder.FailureTypeServerId != e.Args.Item.ServerId)
                {
                    WorkOrder.FailureServerId = null;
                    WorkOrder.FailureCode = null;
                    WorkOrder.FailureDescription = null;
                }

                WorkOrder.FailureTypeServerId = e.Args.Item.ServerId;
                WorkOrder.FailureTypeCode = e.Args.Item.Code;
                WorkOrder.FailureTypeDescription = e.Args.Item.Description;
            });
            // Failure types, repair types and root causes are all filtered by the picked failed
            // component.
            Mxp.App.NavigationService().ShowFailureTypeLookup(WorkOrder.FailedComponentServerId);
        }

        private void LookupRepairType()
        {
            SubscribeLookupCompleted<RepairTypeLookupCompletedEvent>(e =>
            {
                WorkOrder.RepairTypeServerId = e.Args.Item.ServerId;
                WorkOrder.RepairTypeCode = e.Args.Item.Code;
                WorkOrder.RepairTypeDescription = e.Args.Item.Description;
            });
            Mxp.App.NavigationService().ShowRepairTypeLookup(WorkOrder.FailedComponentServerId);
        }

        private void LookupRootCause()
        {
            SubscribeLookupCompleted<RootCauseLookupCompletedEvent>(e =>
            {
                WorkOrder.RootCauseServerId = e.Args.Item.ServerId;
                WorkOrder.RootCauseCode = e.Args.Item.Code;
                WorkOrder.RootCauseDescription = e.Args.Item.Description;
            });
            Mxp.App.NavigationService().ShowRootCauseLookup(WorkOrder.FailedComponentServerId);
        }

        private Task ShowErrorsAsync()
        {
            Mxp.App.NavigationService().ShowWorkOrderErrors(WorkOrder);
            return Task.CompletedTask;
        }

        /// <summary>
        /// One lookup at a time: the subscription is made before the lookup opens and ends with
        /// its first result. The picked values change the work order, which marks it changed.
        /// </summary>
        private void SubscribeLookupCompleted<TEvent>(System.Action<TEvent> apply) where TEvent : MvxMessage
        {
            // Ending the earlier subscription means a lookup that was left without a result can no
            // longer apply one later.
            _lookupCompletedToken?.Dispose();
            _lookupCompletedToken = Mxp.Messenger.SubscribeOnMainThread<TEvent>(e =>
            {
                // Disposed inside the handler, so only the first event of this type is applied;
                // later ones find no subscription.
                _lookupCompletedToken?.Dispose();
                _lookupCompletedToken = null;

                // If the order is gone, the result is dropped, though the subscription has already
                // ended.
                if (WorkOrder != null)
                {
                    apply(e);
                }
            });
        }

        #endregion
    }
}
