/*
 * Runs the work order status changes (start, pause, resume, stop, submit) requested from the UI.
 * Each public entry loads the work order, checks that its feedback is editable, and refreshes the
 * shared documents. If documents that are mandatory for that change are not yet linked, it
 * subscribes to MandatoryDocumentsUpdatedEvent and opens the mandatory documents screen, and the
 * change continues in OnMandatoryDocumentsUpdated. Otherwise ExecuteActionManager sends it through
 * the busy guard to a per-change handler. Start may first go through an asset barcode scan, which
 * is bridged by _capturedStartActionContext and a ScanCompletedEvent subscription. The handlers
 * validate the status move, record the GPS position, and save offline; pause and stop can also log
 * a labour entry.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Plugin.Messenger;
using Plugin.Geolocator.Abstractions;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Notifications;
using VelnoVel.Mobile.Core.Notifications.Alerts;
using VelnoVel.Mobile.Core.Notifications.Toasts;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Features;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Plugins;
using VelnoVel.Mobile.WorkManager.Profiles;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;
using System.Collections.Generic;

namespace VelnoVel.Mobile.WorkManager
{
    /// <summary>
    /// The Action Launcher
    /// </summary>
    public class ActionLauncher : IActionLauncher
    {
        /// <summary>
        /// Set only while ExecuteAction awaits a handler; a request that arrives in that window
        /// gets a busy toast instead of running.
        /// </summary>
        private bool _actionIsBusy;
        private readonly IAppPermissions _appPermissions;
        /// <summary>
        /// Holds the start context from ScanToStartAsync until OnScanCompleted uses it, then is
        /// cleared.
        /// </summary>
        private StartActionContext _capturedStartActionContext;
        private readonly ILocationHelper _locationHelper;
        private readonly ILookupPreconfiguredReasonsCommand _lookupReasonsCommand;
        /// <summary>
        /// One-shot subscription made just before the mandatory documents screen opens; released by
        /// UnSubscribeEvents.
        /// </summary>
        private MvxSubscriptionToken _mandatoryDocumentsUpdatedToken;
        private readonly INotificationService _notifier;
        private readonly IOfflineStore _offlineStore;
        /// <summary>
        /// One-shot scan subscription; disposed and nulled at the start of OnScanCompleted.
        /// </summary>
        private MvxSubscriptionToken _scanCompletedToken;

        /// <summary>
        /// Replaced by FetchSharedDocumentsAsync before every mandatory-document check; while it is
        /// null, no document requirement blocks a change.
        /// </summary>
        private IList<SharedDocument> _sharedDocuments;

        /// <summary>
        /// Only these collaborators are injected; messaging, navigation, logging and dispatching go
        /// through the static Mxp members.
        /// </summary>
        public ActionLauncher(IOfflineStore offlineStore, ILocationHelper locationHelper, INotificationService notifier, IAppPermissions appPermissions, ILookupPreconfiguredReasonsCommand lookupReasonsCommand)
        {
            _offlineStore = offlineStore;
            _locationHelper = locationHelper;
            _notifier = notifier;
            _appPermissions = appPermissions;
            _lookupReasonsCommand = lookupReasonsCommand;
        }

        /// <summary>
        /// Pauses the associated WorkOrder
        /// </summary>
        /// <param name="context">The base context for the Action</param>
        public async Task PauseAsync(ActionContext context)
        {
            // All five public entries differ only in the ChangeType they pass to
            // ShowMandatoryDocuments.
            await ShowMandatoryDocuments(context, ChangeType.Pause);
        }

        /// <summary>
        /// Resumes the associated WorkOrder
        /// </summary>
        /// <param name="context">The base context for the Action</param>
        public async Task ResumeAsync(ActionContext context)
        {
            await ShowMandatoryDocuments(context, ChangeType.Resume);
        }

        /// <summary>
        /// Starts the associated WorkOrder
        /// </summary>
        /// <param name="context">The context for the Action</param>
        public async Task StartAsync(StartActionContext context)
        {
            // This is the only public entry that passes ChangeType.Start, so the context that
            // reaches the StartActionContext cast in ExecuteActionManager from here really is one.
            await ShowMandatoryDocuments(context, ChangeType.Start);
        }

        /// <summary>
        /// Stops the associated WorkOrder
        /// </summary>
        /// <param name="context">The base context for the Action</param>
        public async Task StopAsync(ActionContext context)
        {
            await ShowMandatoryDocuments(context, ChangeType.Stop);
        }

        /// <summary>
        /// Submit associated the WorkOrder
        /// </summary>
        /// <param name="context">The base context for the Action</param>
        public async Task SubmitAsync(ActionContext context)
        {
            await ShowMandatoryDocuments(context, ChangeType.Submit);
        }

        /// <summary>
        /// The app state user profile connection id.
        /// </summary>
        protected int CurrentUserProfileConnectionId => Mxp.App.State().ActiveUserProfileConnection.Id.Value;

        /// <summary>
        /// Builds one labour entry covering the time since the last start or resume, saves it
        /// offline, and appends the save messages to the caller's results, so the caller must test
        /// results.IsValid() afterwards.
        /// </summary>
        private async Task AutoCreateLabourItem(int? workOrderId, Notification results)
        {
            // Both guards log a fatal message and then throw, so a failure here reaches the
            // caller's catch block.
            if (!workOrderId.HasValue)
            {
                Mxp.Logger.Fatal("Work Order Id passed into AutoCreateLabourItem in ActionLauncher was null.");
                throw new InvalidOperationException("Work Order Id passed into AutoCreateLabourItem in ActionLauncher was null.");
            }

            var userProfileConnection = Mxp.App?.State()?.ActiveUserProfileConnection;
            if (userProfileConnection == null)
            {
                var messageToFormat = "User ProfileConnection returned from Mxp.App?.State()?.ActiveUserProfileConnection in ActionLauncher was null. WorkOrderId = {0}";
                string message = string.Format(System.Globalization.CultureInfo.InvariantCulture, messageToFormat, workOrderId);
                Mxp.Logger.Fatal(message);
                throw new InvalidOperationException(message);
            }

            var workOrder = await _offlineStore.WorkOrders.FetchWorkOrderAsync(workOrderId.Value);
            var endTime = SystemTime.UtcNow();
            // Example: last started or resumed at 10:00:00 and now 10:37:40 gives 37.67 minutes,
            // which rounds to 38. A null LatestStartedResumedDate makes .Value throw.
            var elapsedTimeMinutesRoundedForReals = (int)Math.Round(endTime.Subtract(workOrder.LatestStartedResumedDate.Value).TotalMinutes);
            // Any span that rounds to 0, such as 20 seconds, is recorded as 1 minute, so an entry
            // never has zero normal time.
            var normalTime = elapsedTimeMinutesRoundedForReals == 0 ? 1 : elapsedTimeMinutesRoundedForReals;

            // PerformedOn takes CompletedOn when the work order has one, and otherwise the same
            // end time used for the duration.
            var workTaskLabour = new WorkTaskLabour()
            {
                PerformedOn = workOrder.CompletedOn ?? endTime,
                WorkOrderId = workOrder.Id,
                UserProfileConnectionId = CurrentUserProfileConnectionId,
                ServerStaffMemberId = userProfileConnection.StaffMemberId,
                StaffMemberFirstName = userProfileConnection.StaffMemberDescription,
                NormalTime = normalTime
            };

            results.AddRange(await _offlineStore.WorkTaskLabour.SaveLabourItemOfflineChangeAsync(CurrentUserProfileConnectionId, workTaskLabour));
        }

        /// <summary>
        /// All three must hold: the feature is enabled, the system option is on (a null context or
        /// null options counts as off), and the work order status is Started. The status is read
        /// from the work order as it was fetched before the pause or stop call.
        /// </summary>
        private bool CanAutoCreateLabourStartStop(ActionContext context, WorkOrder workOrder)
        {
            return Mxp.App.Features.CanAddLabourStartStop() &&
                   (context?.SystemOptions?.AutomaticallyCreateLabourFromStartPauseStop ?? false)
                   && workOrder.MobileStatus == MobileStatus.Started;
        }

        /// <summary>
        /// The five Can* methods share this check: feedback must be editable, and if it is not, a
        /// warning alert is raised and false is returned. On each path it runs once in
        /// ShowMandatoryDocuments and again inside the handler.
        /// </summary>
        private bool CanPause(WorkOrder workOrder)
        {
            var result = workOrder.CanEditFeedback();
            if (!result)
                _notifier.ShowNotificationAsync(Alert.WithSeverity(AppResources.MessageFeedbackNotAllowed, AlertSeverity.Warning));

            return result;
        }

        private bool CanResume(WorkOrder workOrder)
        {
            var result = workOrder.CanEditFeedback();
            if (!result)
                _notifier.ShowNotificationAsync(Alert.WithSeverity(AppResources.MessageFeedbackNotAllowed, AlertSeverity.Warning));

            return result;
        }

        private bool CanStart(WorkOrder workOrder)
        {
            var result = workOrder.CanEditFeedback();
            if (!result)
                _notifier.ShowNotificationAsync(Alert.WithSeverity(AppResources.MessageFeedbackNotAllowed, AlertSeverity.Warning));

            return result;
        }

        private bool CanStop(WorkOrder workOrder)
        {
            var result = workOrder.CanEditFeedback();
            if (!result)
                _notifier.ShowNotificationAsync(Alert.WithSeverity(AppResources.MessageFeedbackNotAllowed, AlertSeverity.Warning));

            return result;
        }

        private bool CanSubmit(WorkOrder workOrder)
        {
            var result = workOrder.CanEditFeedback();
            if (!result)
                _notifier.ShowNotificationAsync(Alert.WithSeverity(AppResources.MessageFeedbackNotAllowed, AlertSeverity.Warning));

            return result;
        }

        /// <summary>
        /// Maps a change to the shared-document mandatory option that applies to it. For example,
        /// Pause becomes OnPause, so only documents marked OnPause count for a pause; any other
        /// value maps to NotApplicable.
        /// </summary>
        private ExpressFeedbackDocumentMandatoryOption ChangeTypeToExpressFeedbackDocumentMandatoryOption(ChangeType changeType)
        {
            return
                changeType == ChangeType.Start ? ExpressFeedbackDocumentMandatoryOption.OnStart :
                changeType == ChangeType.Pause ? ExpressFeedbackDocumentMandatoryOption.OnPause :
                changeType == ChangeType.Resume ? ExpressFeedbackDocumentMandatoryOption.OnResume :
                changeType == ChangeType.Stop ? ExpressFeedbackDocumentMandatoryOption.OnStop :
                changeType == ChangeType.Submit ? ExpressFeedbackDocumentMandatoryOption.OnSubmit :
                ExpressFeedbackDocumentMandatoryOption.NotApplicable;
        }

        /// <summary>
        /// Runs at most one handler at a time per launcher instance. The guard is a plain bool, and
        /// it covers only the awaited handler.
        /// </summary>
        private async Task ExecuteAction<T>(ChangeType changeType, T context, WorkOrder workOrder, Func<T, WorkOrder, Task> action) where T: ActionContext
        {
            if (!_actionIsBusy)
            {
                // The flag is set before the first await, so a second tap during the handler's
                // awaits finds it already true.
                _actionIsBusy = true;

                try
                {
                    await action(context, workOrder);
                }
                finally
                {
                    // Reset in finally so a handler that throws does not leave the launcher
                    // refusing every later action.
                    _actionIsBusy = false;
                }
            }
            else
            {
                // The busy toast names the refused action, formatted with the UI culture.
                var actionName = ChangeTypeStrings.Lookup(changeType);
                await _notifier.ShowToastAsync(new ToastNotification(string.Format(System.Globalization.CultureInfo.CurrentUICulture, AppResources.MessageActionLauncherBusy, actionName)));
            }
        }

        /// <summary>
        /// Each ChangeType gets its own handler, and a value not listed here does nothing. The
        /// Start cast throws InvalidCastException if the context is not a StartActionContext.
        /// </summary>
        private async Task ExecuteActionManager(ActionContext context, ChangeType changeType, WorkOrder workOrder)
        {
            switch (changeType)
            {
                case ChangeType.Start:
                    // Start goes through ScanToStartAsync, which may only open the scanner and
                    // return. The guard therefore clears before the scan ends, and the start
                    // itself later runs from OnScanCompleted outside the guard.
                    await ExecuteAction(ChangeType.Start, (StartActionContext)context, workOrder, ScanToStartAsync);
                    break;

                case ChangeType.Pause:
                    await ExecuteAction(ChangeType.Pause, context, workOrder, PauseWorkOrderAsync);
                    break;

                case ChangeType.Resume:
                    await ExecuteAction(ChangeType.Resume, context, workOrder, ResumeWorkOrderAsync);
                    break;

                case ChangeType.Stop:
                    await ExecuteAction(ChangeType.Stop, context, workOrder, StopWorkOrderAsync);
                    break;

                case ChangeType.Submit:
                    await ExecuteAction(ChangeType.Submit, context, workOrder, SignOrSubmitWorkOrderAsync);
                    break;
            }
        }

        /// <summary>
        /// Overwrites _sharedDocuments with whatever the store returns, even when the notification
        /// reports problems; those problems are shown as a warning through the dispatcher.
        /// </summary>
        private async Task FetchSharedDocumentsAsync()
        {
            var results = new Notification();

            _sharedDocuments = await _offlineStore.Documents.FetchSharedDocumentsAsync(CurrentUserProfileConnectionId, string.Empty, results);

            if (!results.IsValid())
            {
                Mxp.Dispatcher.Invoke(() =>
                    _notifier.ShowNotificationAsync(Alert.WithSeverity(results.ToString(), AlertSeverity.Warning))
                );
            }
        }

        /// <summary>
        /// Options are read for the work order's own profile connection, not for the active one.
        /// </summary>
        private async Task<SystemOptions> FetchSystemOptionAsync(WorkOrder workOrder)
        {
            var results = Notification.Success();
            return await _offlineStore.Settings.FetchSystemOptionsAsync(workOrder.UserProfileConnectionId, results);
        }

        /// <summary>
        /// Documents pending delete are included, so they still count as linked in
        /// IsAllMandatoryWorkOrderDocumentsLinked. Problems are shown, but the list, possibly null,
        /// is still returned.
        /// </summary>
        private async Task<IList<WorkOrderDocument>> FetchWorkOrderDocuments(WorkOrder workOrder)
        {
            var results = new Notification();

            var workOrderDocuments = await _offlineStore.Documents.FetchWorkOrderDocumentsAsync(workOrder.Id.Value, results, includeDocumentsPendingDelete: true);

            if (!results.IsValid())
            {
                Mxp.Dispatcher.Invoke(() =>
                    _notifier.ShowNotificationAsync(Alert.WithSeverity(results.ToString(), AlertSeverity.Warning))
                );
            }

            return workOrderDocuments;
        }

        /// <summary>
        /// True when at least one shared document is mandatory for this change and attachable. A
        /// null cache gives false, so the change goes ahead without the documents screen.
        /// </summary>
        private bool HasTemplateMandatoryDocument(ChangeType changeType)
        {
            if (_sharedDocuments == null)
                return false;

            return _sharedDocuments.Where(x => IsMandatoryTemplateDocument(x, changeType) && x.AttachableMandatoryDocument()).Count() > 0;
        }

        /// <summary>
        /// Each mandatory, attachable template document must be referenced by a work order document
        /// through MandatorySharedDocumentId. OnPause and OnResume documents must be supplied once
        /// per occurrence. A null cache counts as satisfied, and a null document list counts as not
        /// satisfied.
        /// </summary>
        private async Task<bool> IsAllMandatoryWorkOrderDocumentsLinked(WorkOrder workOrder, ChangeType changeType)
        {
            if(_sharedDocuments != null)
            {
                var mandatoryTemplateDocuments = _sharedDocuments.Where(x => IsMandatoryTemplateDocument(x, changeType) && x.AttachableMandatoryDocument()).ToList();
                var workOrderDocuments = await FetchWorkOrderDocuments(workOrder);

                if (workOrderDocuments == null)
                    return false;

                foreach (var sharedDocument in mandatoryTemplateDocuments)
                {
                    // No work order document links to this template, so the requirement is unmet.
                    if (workOrderDocuments.Where(y => y.MandatorySharedDocumentId == sharedDocument.Id).Count() <= 0)
                        return false;

                    // Example: HasBeenPausedCount 2 with 2 linked documents fails because a third
                    // pause needs a third document; 3 linked passes.
                    if (sharedDocument.Mandatory == ExpressFeedbackDocumentMandatoryOption.OnPause)
                    {
                        if (workOrderDocuments.Where(y => y.MandatorySharedDocumentId == sharedDocument.Id).Count() > workOrder.HasBeenPausedCount)
                            continue;
                        else
                            return false;
                    }

                    // Same per-occurrence rule as pause, compared against HasBeenResumedCount.
                    if (sharedDocument.Mandatory == ExpressFeedbackDocumentMandatoryOption.OnResume && workOrderDocuments.Where(y => y.MandatorySharedDocumentId == sharedDocument.Id).Count() <= workOrder.HasBeenResumedCount)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private bool IsMandatoryTemplateDocument(SharedDocument sharedDocument, ChangeType changeType)
        {
            return sharedDocument.Mandatory == ChangeTypeToExpressFeedbackDocumentMandatoryOption(changeType);
        }

        /// <summary>
        /// Message handler, so it is async void. It unsubscribes first, which means only one update
        /// event is ever handled per screen visit.
        /// </summary>
        private async void OnMandatoryDocumentsUpdated(MandatoryDocumentsUpdatedEvent @event)
        {
            UnSubscribeEvents();

            // When OnlyUnsubscribe is set, the work is done once the subscription is dropped.
            if (!@event.Args.OnlyUnsubscribe)
            {
                // The work order is fetched again by id, then the change runs straight through
                // ExecuteActionManager. The feedback check and the document check are not repeated
                // here.
                var workOrder = await _offlineStore.WorkOrders.FetchWorkOrderAsync(@event.Args.Context.WorkOrderId);

                await ExecuteActionManager(@event.Args.Context, @event.Args.ChangeTypeProperty, workOrder);
            }
        }

        /// <summary>
        /// Message handler for the scan screen's result; the token is released first, so later scan
        /// events are ignored.
        /// </summary>
        private async void OnScanCompleted(ScanCompletedEvent @event)
        {
            _scanCompletedToken?.Dispose();
            _scanCompletedToken = null;

            // A fresh start context is built from the captured id and options, plus the scan
            // outcome: skip reason, skip reason id and input method.
            var startActionContext = new StartActionContext(_capturedStartActionContext.WorkOrderId, _capturedStartActionContext.SystemOptions);
            startActionContext.ScanSkipReason = @event.Args.SkipReason;
            startActionContext.ScanSkipReasonId = @event.Args.SkipReasonId;
            startActionContext.BarcodeInputMethod = @event.Args.BarcodeInputMethod;

            var workOrder = await _offlineStore.WorkOrders.FetchWorkOrderAsync(_capturedStartActionContext.WorkOrderId);

            // Calls StartWorkOrderAsync directly, without going through ExecuteAction and its busy
            // flag.
            await StartWorkOrderAsync(startActionContext, workOrder);

            _capturedStartActionContext = null;
        }

        /// <summary>
        /// Pause path: feedback check, status validation, a pause-reason prompt, then the offline
        /// pause and an optional labour entry, with progress events around the save.
        /// </summary>
        private async Task PauseWorkOrderAsync(ActionContext context, WorkOrder workOrder)
        {
            var results = new Notification();

            if (CanPause(workOrder))
            {
                // The validator writes its reasons into results, and the else branch below shows
                // them.
                var canChangeStatus = WorkOrderStatusValidator.CanChangeStatus(workOrder.MobileStatus, MobileStatus.Paused, results);

                if (canChangeStatus)
                {
                    // The reason prompt is awaited before the progress event is published, so no
                    // progress indicator is shown while a reason is being chosen.
                    var lookupReasonsCommandContext = new LookupReasonCommandContext(CurrentUserProfileConnectionId, AppResources.MessagePauseReasonTitle, PreconfiguredReasonClassification.WorkManagerPauseReason);
                    var lookupResult = await _lookupReasonsCommand.ExecuteAsync(lookupReasonsCommandContext);
                    var commandResult = lookupResult;

                    // Signals that progress has started; the finally block always sends the
                    // matching false, including after the early returns.
                    Mxp.Messenger.Publish(new DetailsProgressEvent(this, new DetailsProgressEventArgs(true)));

                    try
                    {
                        // An invalid lookup notification skips the pause and shows that
                        // notification as a warning.
                        if (commandResult.Notification.IsValid())
                        {
                            await Mxp.Insights.Track("PauseFeedback");

                            var location = await _locationHelper.FindCurrentGpsPositionAsync(GeolocationAccuracy.High);

                            // location?. and SelectedReason?. let a missing GPS fix or a
                            // free-text-only reason pass through as null.
                            var pauseResult = await _offlineStore.WorkOrders.PauseAsync(workOrder.Id.Value, location?.ToWellKnownText(), commandResult.SelectedReason?.Id, commandResult.FreeTextReason);
                            // results now holds the pause outcome, so AutoCreateLabourItem adds
                            // its messages to the same notification.
                            results = pauseResult;

                            if (!results.IsValid())
                            {
                                Mxp.Dispatcher.Invoke(() =>
                                    _notifier.ShowNotificationAsync(new Alert(results.ToString(), AppResources.AlertChangeStatusTitle))
                                );

                                return;
                            }
                            else if (CanAutoCreateLabourStartStop(context, workOrder))
                            {
                                await AutoCreateLabourItem(workOrder.Id, results);
                                if (!results.IsValid())
                                {
                                    Mxp.Dispatcher.Invoke(() =>
                                        _notifier.ShowNotificationAsync(new Alert(results.ToString(), AppResources.AlertChangeStatusTitle))
                                    );

                                    return;
                                }
                            }
                        }
                        else
                        {
                            Mxp.Dispatcher.Invoke(() =>
                                _notifier.ShowNotificationAsync(Alert.WithSeverity(commandResult.Notification.ToString(), AlertSeverity.Warning))
                            );
                        }
                    }
                    catch (Exception exception)
                    {
                        Mxp.Dispatcher.Invoke(() =>
                            _notifier.ShowNotificationAsync(Alert.WithSeverity(exception.Message, AlertSeverity.Warning))
                        );
                    }
                    finally
                    {
                        Mxp.Messenger.Publish(new DetailsProgressEvent(this, new DetailsProgressEventArgs(false)));
                    }
                }
                else
                {
                    Mxp.Dispatcher.Invoke(() =>
                        _notifier.ShowNotificationAsync(new Alert(results.ToString(), AppResources.AlertChangeStatusTitle))
                    );
                }
            }
        }

        /// <summary>
        /// Resume path: like pause, but with no reason prompt. The target status is Started.
        /// </summary>
        private async Task ResumeWorkOrderAsync(ActionContext context, WorkOrder workOrder)
        {
            var results = new Notification();

            if (CanResume(workOrder))
            {
                // Resuming moves the status back to Started, the same target as starting.
                var canChangeStatus = WorkOrderStatusValidator.CanChangeStatus(workOrder.MobileStatus, MobileStatus.Started, results);

                if (canChangeStatus)
                {
                    Mxp.Messenger.Publish(new DetailsProgressEvent(this, new DetailsProgressEventArgs(true)));

                    try
                    {
                        await Mxp.Insights.Track("ResumeFeedback");

                        var location = await _locationHelper.FindCurrentGpsPositionAsync(GeolocationAccuracy.High);

                        // The id comes from the context, not from the fetched work order.
                        var resumeResult = await _offlineStore.WorkOrders.ResumeAsync(context.WorkOrderId, location.ToWellKnownText());
                        results = resumeResult;

                        if (!results.IsValid())
                        {
                            Mxp.Dispatcher.Invoke(() =>
                                _notifier.ShowNotificationAsync(new Alert(results.ToString(), AppResources.AlertChangeStatusTitle))
                            );
                        }
                    }
                    catch (MxpException exception)
                    {
                        Mxp.Dispatcher.Invoke(() =>
                            _notifier.ShowNotificationAsync(Alert.WithSeverity(exception.Message, AlertSeverity.Warning))
                        );
                    }
                    finally
                    {
                        Mxp.Messenger.Publish(new DetailsProgressEvent(this, new DetailsProgressEventArgs(false)));
                    }
                }
                else
                {
                    Mxp.Dispatcher.Invoke(() =>
                        _notifier.ShowNotificationAsync(new Alert(results.ToString(), AppResources.AlertChangeStatusTitle))
                    );
                }
            }
        }

        /// <summary>
        /// When the work order has no asset barcode it starts at once. Otherwise, if camera use is
        /// allowed, it opens the scanner and waits for ScanCompletedEvent. When camera use is not
        /// allowed, nothing happens.
        /// </summary>
        private async Task ScanToStartAsync(StartActionContext context, WorkOrder workOrder)
        {
            if (string.IsNullOrWhiteSpace(workOrder.AssetBarcode))
            {
                await StartWorkOrderAsync(context, workOrder);
            }
            else if (await _appPermissions.AllowUseCameraAsync())
            {
                // Captured before subscribing and navigating, so OnScanCompleted can read it
                // whenever the scan finishes.
                _capturedStartActionContext = context;

                _scanCompletedToken = Mxp.Messenger.SubscribeOnMainThread<ScanCompletedEvent>(OnScanCompleted);

                // Navigation is not awaited; this method returns while the scan screen is still
                // open.
                Mxp.App.NavigationService().ShowScanAsset(workOrder);
            }
        }

        /// <summary>
        /// Gate shared by every public entry: feedback must be editable, then mandatory documents
        /// must already be linked before the change runs.
        /// </summary>
        private async Task ShowMandatoryDocuments(ActionContext context, ChangeType changeType)
        {
            var workOrder = await _offlineStore.WorkOrders.FetchWorkOrderAsync(context.WorkOrderId);
            // Stays false for any change type without a case, which makes the method return
            // without acting.
            var allowChange = false;

            switch (changeType)
            {
                case ChangeType.Start:
                    allowChange = CanStart(workOrder);
                    break;
                case ChangeType.Pause:
                    allowChange = CanPause(workOrder);
                    break;
                case ChangeType.Resume:
                    allowChange = CanResume(workOrder);
                    break;
                case ChangeType.Stop:
                    allowChange = CanStop(workOrder);
                    break;
                case ChangeType.Submit:
                    allowChange = CanSubmit(workOrder);
                    break;
            }

            if (!allowChange)
                return;

            // Refreshed on every request, so template changes made since the last action are taken
            // into account.
            await FetchSharedDocumentsAsync();

            // Work order documents are fetched only when this change has a mandatory template
            // document; otherwise && stops early.
            if (HasTemplateMandatoryDocument(changeType) && !await IsAllMandatoryWorkOrderDocumentsLinked(workOrder, changeType))
            {
                // The subscription is made before navigating so the update event from the
                // documents screen is not missed.
                SubscribeEvents();

                Mxp.App.NavigationService().ShowMandatoryDocuments(context, changeType);
            }
            else
            {
                await ExecuteActionManager(context, changeType, workOrder);
            }
        }

        /// <summary>
        /// Signs or submits the specified work order.
        /// </summary>
        /// <param name="context">The base context for the Action</param>
        /// <param name="workOrder">the work order with the supplied id</param>
        private async Task SignOrSubmitWorkOrderAsync(ActionContext context, WorkOrder workOrder)
        {
            // Submits or signs off through a command resolved from IoC on each call. On failure it
            // shows the messages, then publishes the feedback tab's sequence from the profile, or
            // 0 if that element is absent.
            if (CanSubmit(workOrder))
            {
                var service = Mxp.IoC.Resolve<ISubmitOrSignOffNavigationCommand>();
                var systemOption = await FetchSystemOptionAsync(workOrder);
                var result = await service.ExecuteAsync(new SubmitOrSignOffWorkOrderContext(workOrder, systemOption));

                if (!result.Notification.IsValid())
                {
                    // The alert is titled with the submit button text.
                    await _notifier.ShowNotificationAsync(new Alert(result.Notification.ToString(), WorkManager.Resources.AppResources.ButtonSubmitWorkOrder));

                    var userInterfaceElement = Mxp.App.State().WorkManagerProfile.Elements.FirstOrDefault(x => x.Id == "WorkOrder_FeedbackTab");
                    var feedbackTabSequence = userInterfaceElement == null ? 0 : userInterfaceElement.Sequence;

                    Mxp.Messenger.Publish(new ActionLauncherNoFeeedbackOnSubmitEvent(this, new ActionLauncherNoFeeedbackOnSubmitEventArgs(feedbackTabSequence)));
                }
            }
        }

        /// <summary>
        /// Start path: status validation to Started, then an offline start that records the
        /// position and the scan outcome carried in the context.
        /// </summary>
        private async Task StartWorkOrderAsync(StartActionContext context, WorkOrder workOrder)
        {
            var results = new Notification();

            if (CanStart(workOrder))
            {
                var canChangeStatus = WorkOrderStatusValidator.CanChangeStatus(workOrder.MobileStatus, MobileStatus.Started, results);

                if (canChangeStatus)
                {
                    Mxp.Messenger.Publish(new DetailsProgressEvent(this, new DetailsProgressEventArgs(true)));

                    try
                    {
                        await Mxp.Insights.Track("StartFeedback");

                        var location = await _locationHelper.FindCurrentGpsPositionAsync(GeolocationAccuracy.High);

                        // ScanSkipReason, ScanSkipReasonId and BarcodeInputMethod are set only on
                        // contexts built in OnScanCompleted; otherwise they are whatever the
                        // caller's context holds.
                        var startResult = await _offlineStore.WorkOrders.StartAsync(context.WorkOrderId, location.ToWellKnownText(), context.ScanSkipReason, context.ScanSkipReasonId, context.BarcodeInputMethod);
                        results = startResult;

                        if (!results.IsValid())
                        {
                            Mxp.Dispatcher.Invoke(() =>
                                _notifier.ShowNotificationAsync(new Alert(results.ToString(), AppResources.AlertChangeStatusTitle))
                            );
                        }
                    }
                    catch (MxpException exception)
                    {
                        Mxp.Dispatcher.Invoke(() =>
                            _notifier.ShowNotificationAsync(Alert.WithSeverity(exception.Message, AlertSeverity.Warning))
                        );
                    }
                    finally
                    {
                        Mxp.Messenger.Publish(new DetailsProgressEvent(this, new DetailsProgressEventArgs(false)));
                    }
                }
                else
                {
                    Mxp.Dispatcher.Invoke(() =>
                        _notifier.ShowNotificationAsync(new Alert(results.ToString(), AppResources.AlertChangeStatusTitle))
                    );
                }
            }
        }

        /// <summary>
        /// Stop path: the target status is AwaitingCompletion. A labour entry can follow a
        /// successful stop, as in pause.
        /// </summary>
        private async Task StopWorkOrderAsync(ActionContext context, WorkOrder workOrder)
        {
            var results = new Notification();

            if (CanStop(workOrder))
            {
                var canChangeStatus = WorkOrderStatusValidator.CanChangeStatus(workOrder.MobileStatus, MobileStatus.AwaitingCompletion, results);

                if (canChangeStatus)
                {
                    Mxp.Messenger.Publish(new DetailsProgressEvent(this, new DetailsProgressEventArgs(true)));

                    try
                    {
                        await Mxp.Insights.Track("StopFeedback");

                        var location = await _locationHelper.FindCurrentGpsPositionAsync(GeolocationAccuracy.High);

                        var stopResult = await _offlineStore.WorkOrders.StopAsync(context.WorkOrderId, location.ToWellKnownText());
                        results = stopResult;

                        if (!results.IsValid())
                        {
                            Mxp.Dispatcher.Invoke(() =>
                                _notifier.ShowNotificationAsync(new Alert(results.ToString(), AppResources.AlertChangeStatusTitle))
                            );

                            return;
                        }
                        else if (CanAutoCreateLabourStartStop(context, workOrder))
                        {
                            // Labour errors are shown, but the stop itself stays saved.
                            await AutoCreateLabourItem(workOrder.Id, results);
                            if (!results.IsValid())
                            {
                                Mxp.Dispatcher.Invoke(() =>
                                    _notifier.ShowNotificationAsync(new Alert(results.ToString(), AppResources.AlertChangeStatusTitle))
                                );
                            }
                        }
                    }
                    catch (MxpException exception)
                    {
                        Mxp.Dispatcher.Invoke(() =>
                            _notifier.ShowNotificationAsync(Alert.WithSeverity(exception.Message, AlertSeverity.Warning))
                        );
                    }
                    finally
                    {
                        Mxp.Messenger.Publish(new DetailsProgressEvent(this, new DetailsProgressEventArgs(false)));
                    }
                }
                else
                {
                    Mxp.Dispatcher.Invoke(() =>
                        _notifier.ShowNotificationAsync(new Alert(results.ToString(), AppResources.AlertChangeStatusTitle))
                    );
                }
            }
        }

        /// <summary>
        /// The token is stored so UnSubscribeEvents can release this exact subscription.
        /// </summary>
        private void SubscribeEvents()
        {
            _mandatoryDocumentsUpdatedToken = Mxp.Messenger.SubscribeOnMainThread<MandatoryDocumentsUpdatedEvent>(OnMandatoryDocumentsUpdated);
        }

        /// <summary>
        /// Removes the subscription from the messenger and then disposes the token.
        /// </summary>
        private void UnSubscribeEvents()
        {
            Mxp.Messenger.Unsubscribe<MandatoryDocumentsUpdatedEvent>(_mandatoryDocumentsUpdatedToken);
            _mandatoryDocumentsUpdatedToken.Dispose();
        }
    }
}
