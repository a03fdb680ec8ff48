/*
 * Initialise takes the work order id and start tab from navigation, SaveState and LoadState carry
 * them across a restore, and StartAsync loads the order from the offline store. Every change of
 * WorkOrder goes through OnWorkOrderChanged, whether it comes from StartAsync, an undo or a
 * WorkOrdersUpdatedEvent. That method derives the asset fields, re-evaluates the commands and
 * retitles the toolbar. Subscriptions made in OnSubscribeEvents keep the screen in step with
 * updates, deletions and error changes. The asset lookup subscription is separate: it is made per
 * lookup and ended by the next lookup or by Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Hints;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Features;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Plugins;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.Sync;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    /// <summary>
    /// The work order screen ("DetailsView", WorkOrderId and SelectedTab): loads the work order
    /// from the offline store and marks a new one read, shows its details, attaches photos, files,
    /// voice notes and templates, opens contacts, maps and spares, and undoes offline changes. The
    /// asset of a work order created on the device can be looked up again until it is uploaded.
    /// </summary>
    public class DetailsViewModel : MxpViewModel, IDetailsViewModel
    {
        private readonly IAppPermissions _appPermissions;
        private readonly IBuildOfflineChangesSummaryCommand _buildOfflineChangesSummaryCommand;
        private readonly IFetchOfflineChangesCommand _fetchOfflineChangesCommand;
        private readonly IOfflineStore _offlineStore;
        private readonly ISyncMonitor _syncMonitor;
        private readonly IUndoOfflineChangesCommand _undoOfflineChangesCommand;

        private Asset _asset;
        /// <summary>
        /// Made by LookupAsset and replaced by each new lookup. OnUnsubscribeEvents leaves it
        /// alone; only Dispose ends the last one.
        /// </summary>
        private MvxSubscriptionToken _assetLookupCompletedToken;
        private AssetLookupResult _assetLookupResult;
        private bool _hasErrors;
        private MvxSubscriptionToken _noFeedbackOnSubmitToken;
        private int? _startTab;
        private SystemOptions _systemOptions;
        private WorkOrder _workOrder;
        private MvxSubscriptionToken _workOrderErrorsUpdatedToken;
        private MvxSubscriptionToken _workOrdersDeletedToken;
        private MvxSubscriptionToken _workOrdersUpdatedToken;

        /// <summary>
        /// Only the offline store is checked for null; the other services are stored as passed.
        /// </summary>
        public DetailsViewModel(
            IOfflineStore offlineStore,
            ILocationHelper locationHelper,
            IAppPermissions appPermissions,
            ISyncMonitor syncMonitor,
            IFetchOfflineChangesCommand fetchOfflineChangesCommand,
            IBuildOfflineChangesSummaryCommand buildOfflineChangesSummaryCommand,
            IUndoOfflineChangesCommand undoOfflineChangesCommand)
        {
            Check.ArgumentNotNull(offlineStore, nameof(offlineStore));

            _offlineStore = offlineStore;
            LocationHelper = locationHelper;
            _appPermissions = appPermissions;
            _syncMonitor = syncMonitor;
            _fetchOfflineChangesCommand = fetchOfflineChangesCommand;
            _buildOfflineChangesSummaryCommand = buildOfflineChangesSummaryCommand;
            _undoOfflineChangesCommand = undoOfflineChangesCommand;

            // Attaching changes the work order, so it is offered only while feedback may be edited.
            TakePhotoCommand = new MvxAsyncCommand(TakePhotoAsync, CanAttach);
            // Each attach call resolves a fresh helper bound to the WorkOrder of that moment.
            AttachPhotoCommand = new MvxAsyncCommand(() => AttachmentsHelper.AttachPhotoAsync(WorkOrder.UserProfileConnectionId), CanAttach);
            AttachDocumentCommand = new MvxAsyncCommand(() => AttachmentsHelper.AttachDocumentAsync(WorkOrder.UserProfileConnectionId), CanAttach);
            AttachVoiceRecordingCommand = new MvxAsyncCommand(AttachVoiceRecordingAsync, CanAttach);
            AttachTemplateCommand = new MvxCommand(() => Mxp.App.NavigationService().ShowSharedDocumentsLookup(WorkOrder), CanAttach);
            // Undo needs only a loaded order, not editable feedback.
            ProcessUndoOfflineChangesCommand = new MvxAsyncCommand(ProcessUndoOfflineChangesAsync, () => WorkOrder != null);
            ShowErrorsCommand = new MvxAsyncCommand(ShowErrorsAsync);

            // The view commands pass the current WorkOrder to navigation at tap time and have no
            // can-execute check.
            ViewAssetDetailsCommand = new MvxCommand(() => Mxp.App.NavigationService().ShowAssetPath(WorkOrder));
            ViewContactDetailsCommand = new MvxCommand(() => Mxp.App.NavigationService().ShowContactDetails(WorkOrder));
            ViewContact1DetailsCommand = new MvxCommand(() => Mxp.App.NavigationService().ShowContact1Details(WorkOrder));
            ViewContact2DetailsCommand = new MvxCommand(() => Mxp.App.NavigationService().ShowContact2Details(WorkOrder));
            ViewSparesCommand = new MvxCommand(() => Mxp.App.NavigationService().ShowSpares(WorkOrder));

            // The map commands have no can-execute check either; a blank location makes
            // ShowGeoLocationOnMapAsync return without doing anything.
            ViewWorkOrderGeoLocationCommand = new MvxAsyncCommand(() => ShowGeoLocationOnMapAsync(WorkOrder.GeoLocation, WorkOrder.SiteDescription));
            ViewWorkOrderAssetGeoLocationCommand = new MvxAsyncCommand(() => ShowGeoLocationOnMapAsync(WorkOrder.AssetGeoLocation, WorkOrder.AssetDescription));
            ViewWorkOrderAssetLocationGeoLocationCommand = new MvxAsyncCommand(() => ShowGeoLocationOnMapAsync(WorkOrder.AssetLocationGeoLocation, WorkOrder.AssetDescription));
            ShowMapCommand = new MvxAsyncCommand(ShowSiteOnMapAsync);
            EmailContactCommand = new MvxAsyncCommand(EmailContactAsync);
            PhoneContactCommand = new MvxAsyncCommand(PhoneContactAsync);

            // Only an order created on the device and not yet uploaded takes its asset from a
            // lookup; the asset of any other order is kept by the server and shows its tree path.
            ViewAssetLookupResultCommand = new MvxCommand(() => { if (CanChangeAsset()) LookupAsset(); else ViewAssetDetailsCommand.Execute(null); });
            // Clearing saves an empty Asset. Since it has no server id, barcode or free text, the
            // order's validation errors stay in place (see ChangeAssetAsync).
            ClearLookupResultCommand = new MvxAsyncCommand(() => ChangeAssetAsync(new Asset()), CanChangeAsset);
        }

        #region Properties

        public Asset Asset
        {
            get => _asset;
            private set => SetProperty(ref _asset, value);
        }

        public AssetLookupResult AssetLookupResult
        {
            get => _assetLookupResult;
            private set => SetProperty(ref _assetLookupResult, value);
        }

        /// <summary>
        /// Read from the feature set on each get; no change notification is raised for it here.
        /// </summary>
        public bool CanAddAndEditSparesPhase2 => Mxp.App.Features.CanAddAndEditSparesPhase2();

        /// <summary>
        /// Set by RefreshErrorsAsync, and stays false when the error count cannot be fetched.
        /// </summary>
        public bool HasErrors
        {
            get => _hasErrors;
            set => SetProperty(ref _hasErrors, value);
        }

        public ILocationHelper LocationHelper { get; }

        /// <summary>
        /// The tab to open on; the view selects it and then clears it.
        /// </summary>
        public int? StartTab
        {
            get => _startTab;
            set => SetProperty(ref _startTab, value);
        }

        public SystemOptions SystemOptions
        {
            get => _systemOptions;
            private set => SetProperty(ref _systemOptions, value);
        }

        /// <summary>
        /// OnWorkOrderChanged runs only when SetProperty reports a new value, so assigning the same
        /// order again rederives nothing.
        /// </summary>
        public WorkOrder WorkOrder
        {
            get => _workOrder;
            private set
            {
                if (SetProperty(ref _workOrder, value))
                {
                    OnWorkOrderChanged();
                }
            }
        }

        /// <summary>
        /// The offline store id of the order, not its ServerId; 0 when navigation gave none.
        /// </summary>
        private int WorkOrderId { get; set; }

        /// <summary>
        /// Resolved on every access, with the current WorkOrder passed as the "workOrder" argument,
        /// so each call works on the order current when it started.
        /// </summary>
        private IWorkOrderAttachmentsHelper AttachmentsHelper =>
            Mxp.IoC.Resolve<IWorkOrderAttachmentsHelper>(new Dictionary<string, object> { { "workOrder", WorkOrder } });

        #endregion

        #region Commands

        public IMvxAsyncCommand AttachDocumentCommand { get; }
        public IMvxAsyncCommand AttachPhotoCommand { get; }
        public IMvxCommand AttachTemplateCommand { get; }
        public IMvxAsyncCommand AttachVoiceRecordingCommand { get; }
        public IMvxCommand ClearLookupResultCommand { get; }
        public IMvxAsyncCommand EmailContactCommand { get; set; }
        public IMvxAsyncCommand PhoneContactCommand { get; set; }
        public IMvxAsyncCommand ProcessUndoOfflineChangesCommand { get; set; }
        public IMvxAsyncCommand ShowErrorsCommand { get; }
        public IMvxAsyncCommand ShowMapCommand { get; set; }
        public IMvxAsyncCommand TakePhotoCommand { get; }
        public IMvxCommand ViewAssetDetailsCommand { get; }
        public IMvxCommand ViewAssetLookupResultCommand { get; }
        public IMvxCommand ViewContact1DetailsCommand { get; }
        public IMvxCommand ViewContact2DetailsCommand { get; }
        public IMvxCommand ViewContactDetailsCommand { get; }
        public IMvxCommand ViewSparesCommand { get; set; }
        public IMvxAsyncCommand ViewWorkOrderAssetGeoLocationCommand { get; }
        public IMvxAsyncCommand ViewWorkOrderAssetLocationGeoLocationCommand { get; }
        public IMvxAsyncCommand ViewWorkOrderGeoLocationCommand { get; }

        #endregion

        #region Life cycle

        /// <summary>
        /// Both parameters default to 0, so on a fresh navigation StartTab is 0, not null, when
        /// SelectedTab is missing.
        /// </summary>
        public override void Initialise(IMxpBundle parameters)
        {
            base.Initialise(parameters);

            WorkOrderId = parameters.Read("WorkOrderId", 0);
            StartTab = parameters.Read("SelectedTab", 0);
        }

        /// <summary>
        /// A saved WorkOrderId overrides the navigation one only if it was saved. StartTab comes
        /// back null when none was saved, so a tab the view already cleared is not reselected.
        /// </summary>
        public override void LoadState(IMxpBundle state)
        {
            base.LoadState(state);

            WorkOrderId = state.Read("WorkOrderId", WorkOrderId);
            StartTab = state.Read<int?>("StartTab");
        }

        public override void SaveState(IMxpBundle state)
        {
            base.SaveState(state);

            state.Write("WorkOrderId", WorkOrderId);
            state.Write("StartTab", StartTab);
        }

        public override async Task StartAsync()
        {
            await base.StartAsync();

            // If the order is missing from the store, the screen stays empty: WorkOrder remains
            // null, so the attach, undo and clear-asset commands stay disabled.
            var workOrder = await _offlineStore.WorkOrders.FetchWorkOrderAsync(WorkOrderId, true);
            if (workOrder == null)
            {
                return;
            }

            // The status control words its button (submit or sign off) when the work order
            // arrives, so the system options are there first.
            var results = new Notification();
            SystemOptions = await _offlineStore.Settings.FetchSystemOptionsAsync(workOrder.UserProfileConnectionId, results);
            // This assignment runs OnWorkOrderChanged, which enables the commands for the loaded
            // order.
            WorkOrder = workOrder;
            await RefreshErrorsAsync();

            // Opening a new order marks it read; the read is uploaded with the place it was read.
            if (WorkOrder.MobileStatus == MobileStatus.NotRead)
            {
                // The position may be null, in which case the read is stored without a location.
                var position = await LocationHelper.FindCurrentGpsPositionAsync(GeolocationAccuracy.Default);
                results.AddRange(await _offlineStore.WorkOrders.ReadAsync(WorkOrder.Id.Value, position?.ToWellKnownText()));
            }

            // Failures from the system options fetch and from the read are collected in one
            // Notification and shown in a single alert.
            if (!results.IsValid())
            {
                await ShowAlertAsync(results.ToString(), AlertSeverity.Error);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the lookup token is disposed here; the four event tokens are handled by
                // OnUnsubscribeEvents.
                _assetLookupCompletedToken?.Dispose();
            }

            base.Dispose(disposing);
        }

        protected override void OnSubscribeEvents()
        {
            base.OnSubscribeEvents();

            // Handlers run on the main thread because they set bound properties and can close the
            // screen.
            _workOrdersUpdatedToken = Mxp.Messenger.SubscribeOnMainThread<WorkOrdersUpdatedEvent>(OnWorkOrdersUpdated);
            _workOrdersDeletedToken = Mxp.Messenger.SubscribeOnMainThread<WorkOrdersDeletedEvent>(OnWorkOrdersDeleted);
            _workOrderErrorsUpdatedToken = Mxp.Messenger.SubscribeOnMainThread<WorkOrderErrorsUpdatedEvent>(OnWorkOrderErrorsUpdated);
            _noFeedbackOnSubmitToken = Mxp.Messenger.SubscribeOnMainThread<ActionLauncherNoFeeedbackOnSubmitEvent>(OnNoFeedbackOnSubmit);
        }

        protected override void OnUnsubscribeEvents()
        {
            base.OnUnsubscribeEvents();

            // Needs OnSubscribeEvents to have run first, as these tokens are disposed without a
            // null check.
            _workOrdersUpdatedToken.Dispose();
            _workOrdersDeletedToken.Dispose();
            _workOrderErrorsUpdatedToken.Dispose();
            _noFeedbackOnSubmitToken.Dispose();
        }

        #endregion

        #region Methods

        private async Task AttachVoiceRecordingAsync()
        {
            // If microphone use is refused, nothing opens and no message is shown here.
            if (await _appPermissions.AllowUseMicrophoneAsync())
            {
                Mxp.App.NavigationService().ShowRecordSound(WorkOrder);
            }
        }

        private bool CanAttach() => WorkOrder != null && WorkOrder.CanEditFeedback();

        /// <summary>
        /// A null ServerId marks an order created on the device and not yet uploaded.
        /// </summary>
        private bool CanChangeAsset() => WorkOrder != null && WorkOrder.ServerId == null && WorkOrder.CanEditFeedback();

        /// <summary>
        /// Saves the asset on the order in the offline store; the screen's WorkOrder is not
        /// reassigned here.
        /// </summary>
        private async Task ChangeAssetAsync(Asset asset)
        {
            // If saving the asset fails, the error cleanup is skipped and the failure goes
            // straight to the alert.
            var results = await _offlineStore.WorkOrders.ChangeOfflineWorkOrderAssetAsync(WorkOrder.Id.Value, asset);
            // An asset given now answers the "no asset" error saved when the order was created.
            if (results.IsValid() && (asset.ServerId != null || asset.Barcode != null || asset.FreeText != null))
            {
                // Removes validation-type errors stored under this order's error path.
                results.AddRange(await _offlineStore.Errors.DeleteErrorsAsync(ErrorPathBuilder.ForWorkOrder(WorkOrder.UserProfileConnectionId, WorkOrder.Id.Value), ErrorType.Validation));
            }
            if (!results.IsValid())
            {
                await ShowAlertAsync(results.ToString(), AlertSeverity.Error);
            }
        }

        private async Task EmailContactAsync()
        {
            var emailMessenger = Mxp.Device.Messaging().EmailMessenger;
            // Needs both a non-empty address and a device that can send mail; otherwise the tap
            // does nothing.
            if (!string.IsNullOrEmpty(WorkOrder?.Email) && emailMessenger.CanSendEmail)
            {
                await Mxp.Insights.Track("EmailContact");
                emailMessenger.SendEmail(WorkOrder.Email);
            }
        }

        private void LookupAsset()
        {
            // Dropping the previous subscription first leaves a single handler, so each result is
            // applied once.
            _assetLookupCompletedToken?.Dispose();
            _assetLookupCompletedToken = Mxp.Messenger.SubscribeOnMainThread<AssetLookupCompletedEvent>(OnAssetLookupCompleted);
            Mxp.App.NavigationService().ShowAssetLookup(AssetLookupOrigin.WorkOrderFeedback);
        }

        /// <summary>
        /// The lookup screen stays open after a result, so every result is applied until the next
        /// lookup replaces the subscription. Results of the create wizard's asset step are not
        /// for this work order.
        /// </summary>
        private async void OnAssetLookupCompleted(AssetLookupCompletedEvent @event)
        {
            // Results with no item, or from a lookup opened elsewhere, are ignored. A sender that
            // is not an IAssetLookupViewModel also fails the origin test.
            if (WorkOrder != null && @event.Args.Item != null &&
                (@event.Sender as IAssetLookupViewModel)?.AssetLookupOrigin == AssetLookupOrigin.WorkOrderFeedback)
            {
                await ChangeAssetAsync(@event.Args.Item);
            }
        }

        private void OnNoFeedbackOnSubmit(ActionLauncherNoFeeedbackOnSubmitEvent @event)
        {
            // There is no work order check: every such event selects the feedback tab given in its
            // arguments.
            ChangePresentation(new SelectTabHint(this, @event.Args.FeedbackTabSequence));
        }

        private void OnWorkOrderChanged()
        {
            Asset = WorkOrder?.ToAsset();
            // Falls back to AssetLookupResult.None when the order, its asset or the lookup result
            // is null, as before the order loads.
            AssetLookupResult = Asset?.ToAssetLookupResult() ?? AssetLookupResult.None;

            // Re-evaluates every command whose can-execute reads WorkOrder.
            TakePhotoCommand.RaiseCanExecuteChanged();
            AttachPhotoCommand.RaiseCanExecuteChanged();
            AttachDocumentCommand.RaiseCanExecuteChanged();
            AttachVoiceRecordingCommand.RaiseCanExecuteChanged();
            AttachTemplateCommand.RaiseCanExecuteChanged();
            ProcessUndoOfflineChangesCommand.RaiseCanExecuteChanged();
            ViewAssetLookupResultCommand.RaiseCanExecuteChanged();
            ClearLookupResultCommand.RaiseCanExecuteChanged();

            // The toolbar title follows the order code, and is null when there is no order.
            ChangePresentation(new RefreshToolBarHint(this, WorkOrder?.Code));
        }

        private async void OnWorkOrderErrorsUpdated(WorkOrderErrorsUpdatedEvent @event)
        {
            // Any errors update refreshes the flag; the event is not filtered by order.
            if (WorkOrder != null)
            {
                await RefreshErrorsAsync();
            }
        }

        /// <summary>
        /// An order removed from the device (undone, or taken away by the server) closes its
        /// screen.
        /// </summary>
        private void OnWorkOrdersDeleted(WorkOrdersDeletedEvent @event)
        {
            // The == true comparison treats missing args or records as not being this order.
            if (@event.Args?.Records?.Contains(WorkOrderId) == true)
            {
                Close();
            }
        }

        private void OnWorkOrdersUpdated(WorkOrdersUpdatedEvent @event)
        {
            // Only a record with this screen's id replaces WorkOrder; other records in the batch
            // are ignored.
            var workOrder = @event.Args?.Records?.FirstOrDefault(x => x.Id == WorkOrderId);
            if (workOrder != null)
            {
                WorkOrder = workOrder;
            }
        }

        private async Task PhoneContactAsync()
        {
            var phoneDialer = Mxp.Device.Messaging().PhoneDialer;
            // Needs a phone number and a device that can make calls; the contact name is passed
            // along with the number.
            if (!string.IsNullOrEmpty(WorkOrder?.Phone) && phoneDialer.CanMakePhoneCall)
            {
                await Mxp.Insights.Track("PhoneContact");
                phoneDialer.MakePhoneCall(WorkOrder.Phone, WorkOrder.Contact);
            }
        }

        /// <summary>
        /// Lists what would be undone and undoes it once the user agrees; an order created on the
        /// device is deleted with its changes.
        /// </summary>
        private async Task ProcessUndoOfflineChangesAsync()
        {
            // Undo is refused while a sync runs, and a toast is shown instead of the summary.
            if (_syncMonitor.IsSyncing)
            {
                await ShowToastAsync(AppResources.MessageSyncInProgress);
                return;
            }

            // An order without a ServerId exists only on the device, so undoing its changes
            // deletes it, and the title says so.
            var workOrderWillBeDeleted = WorkOrder.ServerId == null;
            var title = workOrderWillBeDeleted ? AppResources.ButtonDeleteOfflineWorkOrder : AppResources.ButtonUndoWorkOrderOfflineChanges;
            // The change list is fetched before asking, so the confirmation shows the pending
            // changes.
            var changes = await _fetchOfflineChangesCommand.ExecuteAsync(new FetchOfflineChangesCommandContext(WorkOrder.Id.Value));
            var summary = _buildOfflineChangesSummaryCommand.Execute(new BuildOfflineChangesSummaryCommandContext(changes, workOrderWillBeDeleted));

            // With nothing to undo, the summary is only shown and no question is asked.
            if (changes.Count == 0)
            {
                await ShowAlertAsync(summary, title);
                return;
            }

            if (await ShowConfirmationAsync(summary, title) == ConfirmationButtonResult.Yes)
            {
                var result = await _undoOfflineChangesCommand.ExecuteAsync(new UndoOfflineChangesCommandContext(WorkOrder.UserProfileConnectionId, WorkOrder.Id.Value));
                // A failed undo keeps the current WorkOrder on screen.
                if (!result.Notification.IsValid())
                {
                    await ShowAlertAsync(result.Notification.ToString(), AlertSeverity.Error);
                }
                else if (!workOrderWillBeDeleted)
                {
                    // A kept order is read back so the screen shows it without the undone changes.
                    // A deleted order is not reloaded, and closing is left to OnWorkOrdersDeleted.
                    WorkOrder = await _offlineStore.WorkOrders.FetchWorkOrderAsync(WorkOrderId, false);
                    await RefreshErrorsAsync();
                }
            }
        }

        private async Task RefreshErrorsAsync()
        {
            var results = new Notification();
            var errorCount = await _offlineStore.Errors.FetchWorkOrderErrorCountAsync(WorkOrderId, results);
            // A failed count fetch or a null result reads as no errors.
            HasErrors = results.IsValid() && errorCount?.ErrorCount > 0;
        }

        private Task ShowErrorsAsync()
        {
            Mxp.App.NavigationService().ShowWorkOrderErrors(WorkOrder);
            // Navigation here is synchronous, so a completed task satisfies the async command.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Opens the maps app at a location kept as well-known text; an empty location opens
        /// nothing.
        /// </summary>
        private async Task ShowGeoLocationOnMapAsync(string wellKnownText, string name)
        {
            // Blank or whitespace text returns before parsing, so no alert appears.
            if (string.IsNullOrWhiteSpace(wellKnownText))
            {
                return;
            }

            var results = new Notification();
            // Parse problems land in results and are shown as a warning instead of opening the
            // map.
            var location = LocationHelper.GetSimpleLocationFromWellKnownString(wellKnownText, results);
            if (results.IsValid() && location != null)
            {
                await Mxp.Device.Maps().NavigateTo(name, location.Latitude, location.Longitude);
            }
            else
            {
                await ShowAlertAsync(results.ToString(), AlertSeverity.Warning);
            }
        }

        /// <summary>
        /// The site's own location is used when it has one, else its address lines.
        /// </summary>
        private async Task ShowSiteOnMapAsync()
        {
            // With neither a site location nor any address line, nothing opens.
            if (!string.IsNullOrWhiteSpace(WorkOrder.SiteGeoLocation))
            {
                await ShowGeoLocationOnMapAsync(WorkOrder.SiteGeoLocation, WorkOrder.SiteDescription);
            }
            else if (!string.IsNullOrWhiteSpace(WorkOrder.SiteAddressLine1) ||
                     !string.IsNullOrWhiteSpace(WorkOrder.SiteAddressLine2) ||
                     !string.IsNullOrWhiteSpace(WorkOrder.SiteAddressLine3))
            {
                await Mxp.Device.Maps().NavigateTo(WorkOrder.SiteDescription, WorkOrder.SiteAddressLine1, WorkOrder.SiteAddressLine2, WorkOrder.SiteAddressLine3);
            }
        }

        private async Task TakePhotoAsync()
        {
            // The helper shows its own messages and attaches the photo to the work order.
            await AttachmentsHelper.TakePhotoAsync(WorkOrder.UserProfileConnectionId, new Notification());
        }

        #endregion
    }
}
