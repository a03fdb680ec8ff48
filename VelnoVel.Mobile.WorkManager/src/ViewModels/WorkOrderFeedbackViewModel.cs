/*
 * Loads, edits and saves the feedback part of one work order held in an offline store, and keeps a
 * context menu of edit actions in step with whether there are unsaved changes. The work order id
 * comes from the initialisation bundle or from saved state, and StartAsync then loads the work
 * order, its errors and the system options. Changes to the model, to HasChanges or to a model
 * property all run UpdateStateRules, and each real menu change is pushed to the view as a
 * presentation hint. Messenger subscriptions opened on resume and disposed on unsubscribe bring in
 * refreshed work orders, error counts, downtime counts and the return from failure analysis.
 * Saving collects validation messages first and writes to the offline store only when none were
 * raised.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using VelnoVel.Core;
using System.Threading.Tasks;
using VelnoVel.Mobile.Core.Hints;
using static VelnoVel.Mobile.Core.Mxp;
using Mxp = VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Factories;
using VelnoVel.Mobile.WorkManager.Features;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;


namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class WorkOrderFeedbackViewModel : MxpViewModel<WorkOrder>, IWorkOrderFeedbackViewModel
    {
        private WorkOrderContextMenu _contextMenu;
        private IDetailsViewModel _detailsViewModel;
        private MvxSubscriptionToken _failureAnalysisBackNavigatedToken;
        private bool _hasErrors;
        private readonly IOfflineStore _offlineStore;
        private IMvxAsyncCommand _showErrorsCommand;
        private string _showErrorsLabel;
        /// <summary>
        /// Set when failure analysis is opened and cleared by FailureAnalysisBackNavigatedEvent;
        /// while it is true, OnModelPropertyChanged forces HasChanges to false and skips
        /// UpdateStateRules, so model property changes made in the meantime are not treated as user
        /// edits.
        /// </summary>
        private bool _suspendOnPropertyChangeOccurred;
        private SystemOptions _systemOptions;
        /// <summary>
        /// Lives only between opening the type-of-work lookup and its first completion event, which
        /// disposes it; each call to ViewTypeOfWork replaces it with a new subscription.
        /// </summary>
        private MvxSubscriptionToken _typeOfWorkLookupToken;
        private MvxSubscriptionToken _workOrderDowntimesOnCloseToken;
        private MvxSubscriptionToken _workOrderErrorsUpdatedToken;
        private MvxSubscriptionToken _workOrdersUpdatedToken;

        public WorkOrderFeedbackViewModel(IOfflineStore offlineManager)
        {
            Check.ArgumentNotNull(offlineManager, nameof(offlineManager));

            _offlineStore = offlineManager;
            DiscardFeedbackCommand = new MvxAsyncCommand<bool>(DiscardChangesAsync);
            SaveFeedbackCommand = new MvxAsyncCommand(SaveChangesAsync);
            ShowErrorsCommand = new MvxAsyncCommand(ShowErrors);
            ViewFailureAnalysisCommand = new MvxCommand(ViewFailureAnalysis);
            ViewTypeOfWorkCommand = new MvxCommand(ViewTypeOfWork);
            ViewWorkOrderDowntimesCommand = new MvxCommand(ViewWorkOrderDowntimes);
        }

        #region Properties

        /// <summary>
        /// Count reported by the downtimes screen when it closes; while it has a value it overrides
        /// the count stored on the work order in DowntimesCountString.
        /// </summary>
        private int? DowntimesCountTemporary { get; set; }
        private int WorkOrderId { get; set; }

        /// <summary>
        ///     Gets or sets a flag indicating whether the model has errors associated with it.
        /// </summary>
        /// <value>
        ///     true if there are errors associated with the model, false otherwise.
        /// </value>
        public bool HasErrors
        {
            get => _hasErrors;
            set => SetProperty(ref _hasErrors, value);
        }

        /// <summary>
        ///     Gets or sets the command that shows errors.
        /// </summary>
        /// <value>
        ///     The command that shows errors.
        /// </value>
        public IMvxAsyncCommand ShowErrorsCommand
        {
            get => _showErrorsCommand;
            set => SetProperty(ref _showErrorsCommand, value);
        }

        #endregion

        #region Implementation of MxpViewModelInitialisation

        public override void Initialise(IMxpBundle parameters)
        {
            base.Initialise(parameters);

            // Falls back to 0 when the bundle holds no id; this is the same key that SaveState
            // writes.
            WorkOrderId = parameters.Read(nameof(WorkOrderId), 0);
        }

        #endregion

        #region Implementation of MxpViewModelPersistence

        public override void LoadState(IMxpBundle state)
        {
            base.LoadState(state);

            // The menu defaults to hidden, and assigning it through the property sends a
            // presentation hint if the restored value differs from the current one.
            ContextMenu = state.Read("DetailsContextMenu", WorkOrderContextMenu.HideContextMenu);
            WorkOrderId = state.Read("WorkOrderId", 0);
        }

        public override void SaveState(IMxpBundle state)
        {
            base.SaveState(state);

            state.Write("DetailsContextMenu", ContextMenu);
            state.Write("WorkOrderId", WorkOrderId);
        }

        #endregion

        public override async Task StartAsync()
        {
            await base.StartAsync();

            // The work order must be fetched first, because FetchSystemOptionAsync reads its
            // UserProfileConnectionId and sets SystemOption to null when no work order was found.
            await FetchWorkOrderAsync();
            await FetchSystemOptionAsync();
        }

        public bool CanAddAndEditSparesPhase2 => Mxp.App.Features.CanAddAndEditSparesPhase2();
        public bool CanDoFailureAnalysis => Mxp.App.Features.CanAddWorkOrderFailureAnalysis();
        /// <summary>
        /// False while no work order is loaded.
        /// </summary>
        public bool CanEditFeedback => WorkOrder?.CanEditFeedback() ?? false;

        public WorkOrderContextMenu ContextMenu
        {
            get => _contextMenu;
            set
            {
                // SetProperty returns true only when the value actually changes, so repeated
                // UpdateStateRules calls with the same result send no extra hints.
                if (SetProperty(ref _contextMenu, value))
                {
                    ChangePresentation(new WorkOrderContextMenuHint(this, _contextMenu));
                }
            }
        }

        public IDetailsViewModel DetailsViewModel
        {
            get => _detailsViewModel;
            set => SetProperty(ref _detailsViewModel, value);
        }

        public IMvxAsyncCommand<bool> DiscardFeedbackCommand { get; set; }
        public IMvxAsyncCommand SaveFeedbackCommand { get; set; }
        public IMvxCommand ViewFailureAnalysisCommand { get; }
        public IMvxCommand ViewTypeOfWorkCommand { get; }

        public WorkOrder WorkOrder
        {
            get => Model;
            set => Model = value;
        }

        public bool CanAddDowntimes => Mxp.App.Features.CanAddDowntimes();

        public bool CanAddWorkOrderTypeOfWork => Mxp.App.Features.CanAddWorkOrderTypeOfWork();

        /// <summary>
        /// Example: a temporary count of 3 with a stored count of 5 shows "3"; with no temporary
        /// count and no work order it shows "0".
        /// </summary>
        public string DowntimesCountString => $"{DowntimesCountTemporary ?? WorkOrder?.WorkOrderDowntimesCount ?? 0}";

        public string ShowErrorsLabel
        {
            get => _showErrorsLabel;
            set => SetProperty(ref _showErrorsLabel, value);
        }

        public SystemOptions SystemOption
        {
            get => _systemOptions;
            set => SetProperty(ref _systemOptions, value);
        }

        public IMvxCommand ViewWorkOrderDowntimesCommand { get; }

        public async Task ReFetchWorkOrder()
        {
            // Reloads only when there are no unsaved edits, so a refresh cannot overwrite them; it
            // passes false where the first load in FetchWorkOrderAsync passes true.
            if (!HasChanges && WorkOrder != null)
            {
                WorkOrder = await _offlineStore.WorkOrders.FetchWorkOrderAsync(WorkOrderId, false);
            }
        }

        #region Event Handlers

        /// <summary>
        ///     This method handles changes to the <see cref="MxpViewModel.HasChanges" />
        ///     property.
        /// </summary>
        protected override void OnHasChangesChanged()
        {
            UpdateStateRules();
        }

        /// <summary>
        ///     This method handles changes to the <see cref="MxpViewModel.Model" />
        ///     property by changing the presentation and notifying clients that the
        ///     property has changed.
        /// </summary>
        protected override void OnModelChanged()
        {
            UpdateStateRules();

            // CanEditFeedback is derived from the work order, so it is raised alongside it.
            OnPropertyChanged(nameof(WorkOrder));
            OnPropertyChanged(nameof(CanEditFeedback));
            ChangePresentation(new RefreshToolBarHint(this, WorkOrder?.Code));
        }

        /// <summary>
        ///     This method handles changes to the work flag. It filters
        ///     out the error flag so as to maintain state and presentation
        ///     integrity.
        /// </summary>
        /// <param name="propertyName">The name of the property that changed.</param>
        protected override void OnModelPropertyChanged(string propertyName)
        {
            // While failure analysis is open, every model property change is swallowed and the
            // menu is left alone.
            if (_suspendOnPropertyChangeOccurred)
            {
                HasChanges = false;
                return;
            }

            // An ErrorCount change is made by OnWorkOrderErrorsUpdated rather than by the user, so
            // it is not counted as an edit; that handler puts back the earlier HasChanges value
            // afterwards.
            if (propertyName == nameof(WorkOrder.ErrorCount)) // so that state integrity is maintained
            {
                HasChanges = false;
            }

            UpdateStateRules();
        }

        protected override async Task<Notification> OnSaveChangesAsync()
        {
            Notification results = new Notification();

            if (CanAddWorkOrderTypeOfWork)
            {
                // Codes are stored in upper case; a null code stays null.
                WorkOrder.Code = WorkOrder.Code?.ToUpper();

                // Only a work order marked as mine that has no ServerId yet is checked against the
                // applicable statuses.
                if (WorkOrder.IsMine && WorkOrder.ServerId == null)
                {
                    results.AddRange(await CanAssignToMeAsync(WorkOrder));
                }
            }

            // This check runs independently of the one above, so both messages can be returned
            // together.
            if (WorkOrder.CanEditFeedback() == false)
            {
                results.Add(new NotificationItem(AppResources.WorkOrderChangesNotAllowed));
            }

            // Nothing is written to the offline store while any message is present.
            if (results.IsValid())
            {
                results.AddRange(await _offlineStore.WorkOrders.SaveOfflineWorkOrderAsync(WorkOrder.UserProfileConnectionId, WorkOrder));
            }

            return results;
        }

        /// <summary>
        ///     This method is called when the view model is resumed.
        /// </summary>
        protected override void OnSubscribeEvents()
        {
            base.OnSubscribeEvents();

            _workOrdersUpdatedToken = Messenger.SubscribeOnMainThread<WorkOrdersUpdatedEvent>(OnWorkOrdersUpdated);
            _failureAnalysisBackNavigatedToken = Messenger.SubscribeOnMainThread<FailureAnalysisBackNavigatedEvent>(OnFailureAnalysisBackNavigated);
            _workOrderErrorsUpdatedToken = Messenger.SubscribeOnMainThread<WorkOrderErrorsUpdatedEvent>(OnWorkOrderErrorsUpdated);
            _workOrderDowntimesOnCloseToken = Messenger.SubscribeOnMainThread<WorkOrderDowntimesOnCloseEvent>(OnWorkOrderDowntimesClose);
        }

        protected override void OnUnsubscribeEvents()
        {
            base.OnUnsubscribeEvents();

            _workOrdersUpdatedToken.Dispose();
            _failureAnalysisBackNavigatedToken.Dispose();
            _workOrderErrorsUpdatedToken.Dispose();
            _workOrderDowntimesOnCloseToken.Dispose();
        }

        private async Task<Notification> CanAssignToMeAsync(WorkOrder workOrder)
        {
            Notification results = new Notification();
            // Fetch failures are recorded in results; an empty or missing status list adds no
            // message.
            var statuses = await _offlineStore.Settings.FetchSystemOptionsApplicableWorkOrderStatusesAsync(workOrder.UserProfileConnectionId, results);

            if (results.IsValid() && statuses != null && statuses.Count > 0)
            {
                var lookupTypeOfWork = await _offlineStore.TypesOfWork.FetchLookupTypeOfWorkAsync(workOrder.UserProfileConnectionId, workOrder.TypeOfWorkServerId.Value, results);

                if (results.IsValid() && lookupTypeOfWork != null)
                {
                    // Example: if no applicable status has the same server id as the type of
                    // work's user-defined state, a message naming the type of work is added.
                    if (!statuses.Any(x => x.WorkOrderStatusServerId == lookupTypeOfWork.UserDefinedStateServerId))
                    {
                        var message = string.Format(CultureInfo.CurrentUICulture, AppResources.UnassignedWorkOrderWillBeRemovedFromDevice, workOrder.TypeOfWorkDescription);
                        results.Add(new NotificationItem(message));
                    }
                }
            }

            return results;
        }

        private bool CanViewFailureAnalysis()
        {
            return HasChanges == false;
        }

        private async Task FetchSystemOptionAsync()
        {
            var notification = Notification.Success();
            // The notification is not inspected afterwards, so a failed fetch leaves whatever
            // value the store returned.
            SystemOption = WorkOrder != null ? await _offlineStore.Settings.FetchSystemOptionsAsync(WorkOrder.UserProfileConnectionId, notification) : null;
        }

        private async Task FetchWorkOrderAsync()
        {
            WorkOrder = await _offlineStore.WorkOrders.FetchWorkOrderAsync(WorkOrderId, true);

            if (WorkOrder != null)
            {
                Notification notification = new Notification();
                // Errors are looked up by a path built from the connection id and the local work
                // order id.
                var errors = await _offlineStore.Errors.FetchErrorsAsync(ErrorPathBuilder.ForWorkOrder(WorkOrder.UserProfileConnectionId, WorkOrder.Id.Value), notification);

                // HasErrors changes only when the fetch succeeds; on failure the notification text
                // is shown as an error alert and HasErrors keeps its previous value.
                if (notification.IsValid())
                {
                    HasErrors = errors.Count > 0;
                }
                else
                {
                    await ShowAlertAsync(notification.ToString(), AlertSeverity.Error);
                }
            }

            // Raised even when no work order was found, in which case the count shows "0" unless a
            // temporary count is set.
            OnPropertyChanged(nameof(DowntimesCountString));
        }

        private void OnFailureAnalysisBackNavigated(FailureAnalysisBackNavigatedEvent @event)
        {
            _suspendOnPropertyChangeOccurred = false;
        }

        private void OnTypeOfWorkLookupCompleted(TypeOfWorkLookupCompletedEvent @event)
        {
            // Disposing first stops later lookup completions from reaching this handler.
            _typeOfWorkLookupToken.Dispose();

            if (@event.Args.Item != null)
            {
                // The local type-of-work id is cleared and the server id, code and description are
                // taken from the chosen item.
                WorkOrder.TypeOfWorkId = null;
                WorkOrder.TypeOfWorkServerId = @event.Args.Item.ServerId;
                WorkOrder.TypeOfWorkCode = @event.Args.Item.Code;
                WorkOrder.TypeOfWorkDescription = @event.Args.Item.Description;

                // Marking changes shows the edit actions through OnHasChangesChanged.
                HasChanges = true;
            }
            else
            {
                // The toast is started without being awaited.
                ShowToastAsync(AppResources.MessageNoTypeOfWorkSelected);
            }
        }

        private void OnWorkOrderDowntimesClose(WorkOrderDowntimesOnCloseEvent @event)
        {
            if (WorkOrder == null || @event?.Args == null)
            {
                return;
            }

            // The count is held here rather than written to the work order, so the model and
            // HasChanges are left untouched.
            DowntimesCountTemporary = @event.Args.DowntimesCount;
            OnPropertyChanged(nameof(DowntimesCountString));
        }

        /// <summary>
        /// async void because it is a messenger callback; nothing awaits its completion.
        /// </summary>
        private async void OnWorkOrderErrorsUpdated(WorkOrderErrorsUpdatedEvent @event)
        {
            if (WorkOrder == null || _offlineStore?.Errors == null)
            {
                return;
            }

            Notification notification = new Notification();
            var count = await _offlineStore.Errors.FetchWorkOrderErrorCountAsync(WorkOrderId, notification);
            // Captured before ErrorCount is written, because that write resets HasChanges through
            // OnModelPropertyChanged.
            var hadChanges = HasChanges;

            if (notification.IsValid() == false)
            {
                // A failed count lookup is treated as zero errors.
                WorkOrder.ErrorCount = 0;
            }
            else
            {
                WorkOrder.ErrorCount = count?.ErrorCount ?? 0;
            }

            // The ErrorCount change clears HasChanges; the user's unsaved edits are kept.
            HasChanges = hadChanges;
            // HasErrors follows the newly written count, so the errors entry hides as soon as the
            // count drops to zero.
            HasErrors = WorkOrder.ErrorCount > 0;
        }

        private void OnWorkOrdersUpdated(WorkOrdersUpdatedEvent @event)
        {
            // While the edit actions are showing, incoming records are ignored so unsaved edits
            // are not replaced.
            if (ContextMenu != WorkOrderContextMenu.ShowWorkOrderEditActions)
            {
                // Only a record with this view model's id is taken; updates for other work orders
                // are ignored.
                WorkOrder workOrder = @event.Args?.Records?.FirstOrDefault(s => s.Id == WorkOrderId);

                if (workOrder != null)
                {
                    WorkOrder = workOrder;
                }
            }
        }

        private Task ShowErrors()
        {
            var navigationService = Mxp.App.NavigationService();
            navigationService.ShowWorkOrderErrors(WorkOrder);
            // Navigation is started synchronously, so an already completed task is returned.
            return Task.FromResult((object)null);
        }

        private void UpdateStateRules()
        {
            // The edit actions are shown exactly while HasChanges is true; otherwise the menu is
            // hidden.
            ContextMenu = HasChanges ? WorkOrderContextMenu.ShowWorkOrderEditActions : WorkOrderContextMenu.HideContextMenu;
        }

        private void ViewFailureAnalysis()
        {
            // Failure analysis opens only when there are no unsaved changes.
            if (CanViewFailureAnalysis() == false)
            {
                return;
            }

            var workOrderId = WorkOrder.Id.Value;
            // Set before navigating so that model property changes arriving before the
            // back-navigation event are not counted as edits.
            _suspendOnPropertyChangeOccurred = true;
            var navigationService = Mxp.App.NavigationService();
            navigationService.ShowFailureAnalysis(workOrderId);
        }

        private void ViewTypeOfWork()
        {
            // Subscribes before opening the lookup so the completion event cannot be missed.
            _typeOfWorkLookupToken = Messenger.SubscribeOnMainThread<TypeOfWorkLookupCompletedEvent>(OnTypeOfWorkLookupCompleted);

            var navigationService = Mxp.App.NavigationService();
            navigationService.ShowTypeOfWorkLookup();
        }

        private void ViewWorkOrderDowntimes()
        {
            // Downtimes cannot be opened while there are unsaved changes.
            if (HasChanges)
            {
                return;
            }

            var workOrderId = WorkOrder.Id.Value;
            var navigationService = Mxp.App.NavigationService();
            navigationService.ShowWorkOrderDowntimes(workOrderId);
        }

        #endregion
    }
}
