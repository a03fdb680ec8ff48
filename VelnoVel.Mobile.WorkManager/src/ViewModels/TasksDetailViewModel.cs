/*
 * Runs a detail screen for one work task in a work order. The user can step through the order's
 * task list, edit completion fields, save them to an offline store, and start a task by scanning
 * its asset barcode. Initialise or LoadState supplies ids, StartAsync fetches whatever is still
 * missing, and UpdateStateRules then recomputes field visibility, enablement, stepping and the
 * context menu. Saving goes through three overridden hooks: validation against OldModel,
 * persisting with an optional meter reading copy to related tasks, and refreshing the list with a
 * possible follow-up toast. The Tasks list is shared state that MaintainTaskList keeps in step
 * with saved task objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using Polly;
using VelnoVel.Core;
using VelnoVel.Core.Validations;
using VelnoVel.Mobile.Core;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Features;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.Services;
using MxpExtensions = VelnoVel.Mobile.WorkManager.MxpExtensions;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    /// <summary>
    /// The edited task is the base Model, exposed as WorkTask. The save hooks compare it with
    /// OldModel to detect what the user changed.
    /// </summary>
    public class TasksDetailViewModel : MxpViewModel<WorkTask>, ITasksDetailViewModel
    {
        #region Fields

        private readonly IAppPermissions _appPermissions;
        private TaskDetailsContextMenu _contextMenu;
        private bool _enableStepNext;
        private bool _enableStepPrevious;
        private bool _hasErrors;
        private bool _isActivated;
        private bool _isScanBarHidden;
        /// <summary>
        /// Set when InspectionPassed changes on the model. NotifyFollowUpTasksAvailableAsync clears
        /// it after each save, so one change leads to at most one toast check.
        /// </summary>
        private bool _notifyInspectionPassedChanged;
        private readonly IOfflineStore _offlineStore;
        /// <summary>
        /// Held only while a scan is pending. OnScanCompleted disposes it, so each scan-to-start
        /// request handles a single ScanCompletedEvent.
        /// </summary>
        private MvxSubscriptionToken _scanCompletedToken;
        private IMvxAsyncCommand _showErrorsCommand;
        private IMvxAsyncCommand<bool> _startWorkTaskCommand;
        private WorkTaskStateRules _stateRules;
        private SystemOptions _systemOptions;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// offlineManager is checked for null; appPermissions is not, and it is used only when
        /// scanning to start a task.
        /// </summary>
        public TasksDetailViewModel(IOfflineStore offlineManager, IAppPermissions appPermissions)
        {
            Check.ArgumentNotNull(offlineManager, nameof(offlineManager));

            _offlineStore = offlineManager;
            _appPermissions = appPermissions;

            DiscardTaskDetailsCommand = new MvxAsyncCommand<bool>(DiscardChangesAsync);
            SaveTaskDetailsCommand = new MvxAsyncCommand(SaveChangesAsync);
            ViewAssetDetailsCommand = new MvxCommand(ViewAssetDetails);
            ViewComponentDetailsCommand = new MvxCommand(ViewComponentDetails);
            ShowSparesCommand = new MvxCommand(ShowSpares);
            StepNextCommand = new MvxCommand(StepNext);
            StepPreviousCommand = new MvxCommand(StepPrevious);
            ShowErrorsCommand = new MvxAsyncCommand(ShowErrors);
            StartWorkTaskCommand = new MvxAsyncCommand<bool>(StartWorkTask);
            // Created up front so UpdateStateRules can assign individual rules on an existing
            // object.
            StateRules = new WorkTaskStateRules();
        }

        #endregion

        #region Public Properties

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

        /// <summary>
        /// WorkOrder is expected to be passed with an Id, since its Id is read directly. Tasks may
        /// be absent and is then fetched in StartAsync. A missing WorkTaskId reads as 0.
        /// </summary>
        public override void Initialise(IMxpBundle parameters)
        {
            WorkOrder = parameters.Read("WorkOrder", (WorkOrder) null);
            WorkOrderId = WorkOrder.Id.Value;

            Tasks = parameters.Read("Tasks", (List<WorkTask>) null);

            WorkTaskId = parameters.Read("WorkTaskId", 0);
        }

        /// <summary>
        /// Restores only the two ids. WorkOrder, Tasks and WorkTask stay unset, so StartAsync
        /// reloads them from the offline store by id.
        /// </summary>
        public override void LoadState(IMxpBundle state)
        {
            base.LoadState(state);

            WorkTaskId = state.Read("WorkTaskId", 0);
            WorkOrderId = state.Read("WorkOrderId", 0);
        }

        public override void SaveState(IMxpBundle state)
        {
            base.SaveState(state);

            state.Write("WorkOrderId", WorkOrderId);
            // Writes the current task's Id rather than WorkTaskId, so the task the user stepped to
            // is the one LoadState restores.
            state.Write("WorkTaskId", WorkTask.Id);
        }

        /// <summary>
        /// Each fetch runs only when the value is absent. Objects passed by navigation are reused,
        /// and a restored state refetches by id. WorkOrder must be known before Tasks, because
        /// Tasks are fetched by its Id.
        /// </summary>
        public override async Task StartAsync()
        {
            // Fetch the work order and tasks, if not already

            if (WorkOrder == null)
            {
                WorkOrder = await _offlineStore.WorkOrders.FetchWorkOrderAsync(WorkOrderId);
            }

            if (Tasks == null)
            {
                var results = Notification.Success();
                Tasks = await _offlineStore.WorkTasks.FetchTasksAsync(WorkOrder.Id.Value, results);
            }

            if (WorkTask == null)
            {
                WorkTask = Tasks.FirstOrDefault(x => x.Id == WorkTaskId);
            }

            SystemOptions = await FetchSystemOptions(CurrentUserProfileConnectionId);

            // Runs after the options are fetched because the scan-to-start rule in
            // UpdateStateRules reads SystemOptions.
            UpdateStateRules();
        }

        public bool CanAddAndEditSparesPhase2 => Mxp.App.Features.CanAddAndEditSparesPhase2();

        public TaskDetailsContextMenu ContextMenu
        {
            get => _contextMenu;
            set
            {
                SetProperty(ref _contextMenu, value);
                // The presentation hint is sent on every assignment, whether or not SetProperty
                // saw a new value.
                ChangePresentation(new TaskDetailsContextMenuHint(this, _contextMenu));
            }
        }

        public IMvxAsyncCommand<bool> DiscardTaskDetailsCommand { get; }

        public bool EnableStepNext
        {
            get => _enableStepNext;
            set
            {
                SetProperty(ref _enableStepNext, value);
            }
        }

        public bool EnableStepPrevious
        {
            get => _enableStepPrevious;
            set
            {
                SetProperty(ref _enableStepPrevious, value);
            }
        }

        public IMvxAsyncCommand SaveTaskDetailsCommand { get; set; }

        public IMvxCommand ShowSparesCommand { get; }

        public IMvxCommand StepNextCommand { get; set; }

        public IMvxCommand StepPreviousCommand { get; set; }

        public List<WorkTask> Tasks { get; set; }

        public IMvxCommand ViewAssetDetailsCommand { get; }

        public IMvxCommand ViewComponentDetailsCommand { get; }

        /// <summary>
        /// Alias for the base Model; stepping and loading replace the edited task through this
        /// property.
        /// </summary>
        public WorkTask WorkTask
        {
            get => Model;
            set => Model = value;
        }

        #endregion

        #region Implementation of ITasksDetailViewModel

        /// <summary>
        /// A main task shows its own code. Any other task shows its code followed, in brackets, by
        /// the code of the main task with the same AssetTaskId; for example, sub task "B" under
        /// main task "A" gives "B [A]". With no task loaded the title is empty.
        /// </summary>
        public string ResolveWorkTaskTitle()
        {
            var title = string.Empty;
            if (WorkTask != null)
            {
                if (WorkTask.IsMainTask)
                {
                    title = WorkTask.AssetTaskCode;
                }
                else
                {
                    var mainTask =
                        Tasks.FirstOrDefault(
                            x => x.IsMainTask && WorkTask.AssetTaskId == x.AssetTaskId);
                    title = WorkTask.AssetTaskCode + " [" + mainTask.AssetTaskCode + "]";
                }
            }
            return title;
        }

        public BarcodeInputMethodType? BarcodeInputMethod { get; private set; }

        public bool IsActivated
        {
            get => _isActivated;
            set => SetProperty(ref _isActivated, value);
        }

        public bool IsScanBarHidden
        {
            get => _isScanBarHidden;
            set => SetProperty(ref _isScanBarHidden, value);
        }

        public string ScanSkipReason { get; private set; }

        public int? ScanSkipReasonId { get; private set; }

        public IMvxAsyncCommand<bool> StartWorkTaskCommand
        {
            get => _startWorkTaskCommand;
            set => SetProperty(ref _startWorkTaskCommand, value);
        }

        public WorkTaskStateRules StateRules
        {
            get => _stateRules;
            set => SetProperty(ref _stateRules, value);
        }

        public SystemOptions SystemOptions
        {
            get => _systemOptions;
            private set => SetProperty(ref _systemOptions, value);
        }

        public WorkOrder WorkOrder { get; set; }

        public int WorkTaskId { get; private set; }

        #endregion

        #region Properties

        /// <summary>
        /// The active profile connection id from app state, used to fetch the system options.
        /// </summary>
        private int CurrentUserProfileConnectionId => Mxp.App.State().ActiveUserProfileConnection.Id.Value;

        private int WorkOrderId { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Count - 2 is the highest index that still has a successor. With 4 tasks, indices 0 to 2
        /// can step forward, index 3 cannot, and -1 (task not in the list) returns early.
        /// </summary>
        public void PerformStepNext()
        {
            if (Tasks == null)
            {
                return;
            }

            var index = Tasks.IndexOf(WorkTask);

            if (!InBounds(index, Tasks.Count - 2))
            {
                return;
            }

            WorkTask = Tasks[index + 1];

            // Published after the model is replaced, so the view animates towards the new task.
            Messenger.Publish(new AnimationEvent(sender: this, args: new AnimationEventArgs(AnimationDirection.Left)));
        }

        /// <summary>
        /// index - 1 is checked against the last index. Index 0, and -1 when the task is not found,
        /// return without moving.
        /// </summary>
        public void PerformStepPrevious()
        {
            if (Tasks == null)
            {
                return;
            }

            var index = Tasks.IndexOf(WorkTask);

            if (!InBounds(index - 1, Tasks.Count - 1))
            {
                return;
            }

            WorkTask = Tasks[index - 1];

            Messenger.Publish(new AnimationEvent(sender: this, args: new AnimationEventArgs(AnimationDirection.Right)));
        }

        public void UpdateStateRules()
        {
            // All rules are recomputed inside a dispatcher callback, so the bound properties
            // change on the dispatcher's thread.
            Mxp.Dispatcher.BeginInvoke(() =>
            {
                // Shown for tasks that are not sub tasks and have a meter, when the task is
                // planned or explicitly needs a non-usage reading. This matches
                // CompletionReadingRequired except that follow-up tasks are not excluded here.
                StateRules.VisibleCompletedOnMeterReading =
                    !WorkTask.IsSubTask
                    && WorkTask.TaskMeterId.HasValue
                    && (WorkTask.TaskSchedulingKind == (int)WorkTaskSchedulingKind.PLANNED
                        || WorkTask.TaskIsNonUsageBasedReadingRequired == true);

                // For a main inspection task, IsReadingRequired decides which input appears. True
                // shows the monitoring point reading; false or null shows the pass flag instead.
                StateRules.VisibleInspectionPassed =
                    WorkTask.IsMainTask
                    && WorkTask.TaskIsInspection == true
                    && WorkTask.IsReadingRequired != true;

                StateRules.VisibleMonitoringPointReadingValue =
                    WorkTask.IsMainTask
                    && WorkTask.TaskMonitoringPointId.HasValue
                    && WorkTask.TaskIsInspection == true
                    && WorkTask.IsReadingRequired == true;

                // A task counts as activated when scan-to-start is off or unknown (options null),
                // or when the task itself is activated. A null WorkTask also counts as activated.
                // The scan bar uses the same expression, so it is hidden exactly when the task
                // counts as activated.
                IsActivated = SystemOptions?.WorkTaskScanToStart != true || (WorkTask?.IsActivated ?? true);

                OnPropertyChanged(nameof(IsActivated), false);

                IsScanBarHidden = SystemOptions?.WorkTaskScanToStart != true || (WorkTask?.IsActivated ?? true);

                OnPropertyChanged(nameof(IsScanBarHidden), false);

                var isComplete = WorkTask.IsComplete == true;

                // Editing needs both a work order that allows feedback (or no work order loaded)
                // and an activated task.
                var canEdit = CanEditTask() && IsActivated;

                // The completion date is editable only on a complete task that is active within
                // the list.
                StateRules.EnableCompletedOn = isComplete && WorkTask.ComputeTaskIsActive(Tasks) && canEdit;

                StateRules.EnableCompletedOnMeterReading = StateRules.VisibleCompletedOnMeterReading && canEdit;

                StateRules.EnableInspectionPassed = StateRules.VisibleInspectionPassed && isComplete && canEdit;

                StateRules.EnableIsComplete = WorkTask.ComputeTaskIsActive(Tasks) && canEdit;

                StateRules.EnableMonitoringPointReadingValue = StateRules.VisibleMonitoringPointReadingValue && isComplete && canEdit;

                var index = Tasks.IndexOf(WorkTask);

                // Stepping is blocked while changes are unsaved, so the user must save or discard
                // first. With 5 tasks, index 4 disables next and index 0 disables previous.
                EnableStepNext = index < (Tasks.Count - 1) && !HasChanges;
                EnableStepPrevious = index > 0 && !HasChanges;

                HasErrors = WorkTask.ErrorCount > 0;

                // Edit actions appear only while changes are pending; otherwise the menu is
                // hidden.
                if (HasChanges)
                {
                    ContextMenu = TaskDetailsContextMenu.ShowTaskDetailsEditActions;
                }
                else
                {
                    ContextMenu = TaskDetailsContextMenu.HideContextMenu;
                }
            });

        }

        /// <summary>
        /// Puts the saved task object back into the list so stepping and related-task lookups see
        /// the saved values. It then refreshes the rules and shows the follow-up toast if one is
        /// due.
        /// </summary>
        protected override async Task<Notification> OnAfterSaveChangesAsync()
        {
            MaintainTaskList(WorkTask);

            UpdateStateRules();

            await NotifyFollowUpTasksAvailableAsync();

            return Notification.Success();
        }

        /// <summary>
        /// Stored validation errors for the task are deleted before validating, so errors from an
        /// earlier save do not linger. Base validation runs only if these local checks pass.
        /// </summary>
        protected override async Task<Notification> OnBeforeSaveChangesAsync()
        {
            var results = Notification.Success();

            await ClearValidationErrors(WorkTask);

            // Cannot mark a work task complete/un-complete with a follow up work order yet to be completed

            if (WorkTask.FollowUpWorkOrderId.HasValue && OldModel.IsComplete == true && WorkTask.IsComplete != OldModel.IsComplete)
            {
                results.Add(new NotificationItem(AppResources.MessageFollowUpWorkOrderExists));
            }

            // The monitoring point value is required if something has been entered and then erased

            if (WorkTask.MonitoringPointReadingValue == null)
            {
                if (OldModel.MonitoringPointReadingValue != null)
                {
                    results.Add(new ValidationResult(AppResources.MessageMonitoringPointReadingValid3, SeverityType.Warning, WorkTask, nameof(WorkTask.MonitoringPointReadingValue)));
                }
            }

            if (results.IsValid())
            {
                results = await base.OnBeforeSaveChangesAsync();
            }

            return results;
        }

        protected override NavigationRequest OnClose()
        {
            // Rewind

            return new GoBackNavigationRequest("ViewTask");
        }

        protected override void OnHasChangesChanged()
        {
            // Update the task context menu

            UpdateStateRules();
        }

        /// <summary>
        /// When the model is replaced, for example by stepping, the list entry and the rules are
        /// refreshed. WorkTask is raised as changed so bindings on it read the new task.
        /// </summary>
        protected override void OnModelChanged()
        {
            MaintainTaskList(WorkTask);

            UpdateStateRules();

            OnPropertyChanged(nameof(WorkTask), false);
        }

        /// <summary>
        /// Changing IsComplete fills or clears dependent fields. Completing keeps an existing
        /// CompletedOn, otherwise uses the work order's CompletedOn, otherwise the current time,
        /// and marks the inspection passed. Un-completing clears both completion fields and sets
        /// InspectionPassed to false.
        /// </summary>
        protected override void OnModelPropertyChanged(string propertyName)
        {
            switch (propertyName)
            {
                case nameof(WorkTask.IsComplete):
                    if (WorkTask.IsComplete == true)
                    {
                        WorkTask.CompletedOn = WorkTask.CompletedOn ?? WorkOrder.CompletedOn ?? SystemTime.Now();

                        WorkTask.InspectionPassed = true;
                    }
                    else
                    {
                        WorkTask.CompletedOn = null;

                        WorkTask.CompletedOnMeterReading = null;

                        WorkTask.InspectionPassed = false;
                    }

                    UpdateStateRules();

                    break;
                case nameof(WorkTask.InspectionPassed):
                    // Only records the change; whether to show a toast is decided by
                    // NotifyFollowUpTasksAvailableAsync after the next save.
                    _notifyInspectionPassedChanged = true;
                    break;
            }
        }

        /// <summary>
        /// Recomputes a derived flag on the task before persisting it. Meter reading assist runs
        /// only when the save succeeded, and its results go into the same notification.
        /// </summary>
        protected override async Task<Notification> OnSaveChangesAsync()
        {
            var results = Notification.Success();

            WorkTask.UpdateIsReadingRequiredMainTaskInspectionPassed();

            // Save the task

            results.AddRange(await _offlineStore.WorkTasks.SaveOfflineTaskAsync(WorkTask));

            if (results.IsValid())
            {
                await MeterReadingAssistAsync(WorkTask, results);
            }

            return results;
        }

        /// <summary>
        /// Saves the batch while a progress spinner is shown; the using block disposes the spinner
        /// even if saving throws. On success each saved task replaces its list entry and has its
        /// stored validation errors cleared.
        /// </summary>
        private async Task ApplyingMeterReadingAssistChangesAsync(
            List<WorkTask> workTasksWithCompletedOnMeterReading,
            Notification results)
        {
            using (ShowProgressSpinner(AppResources.MessageApplyingMeterReadingAssist))
            {
                // Save

                results.AddRange(await _offlineStore.WorkTasks.SaveOfflineTasksAsync(workTasksWithCompletedOnMeterReading));

                if (results.IsValid())
                {
                    foreach (var workTaskUpdated in workTasksWithCompletedOnMeterReading)
                    {
                        MaintainTaskList(workTaskUpdated);

                        await ClearValidationErrors(workTaskUpdated);
                    }
                }
            }
        }

        /// <summary>
        /// With no work order loaded, editing is allowed.
        /// </summary>
        private bool CanEditTask()
        {
            return WorkOrder?.CanEditFeedback() ?? true;
        }

        /// <summary>
        /// The error path is built from the connection id, ParentId and Id, so ParentId and Id must
        /// have values. HasErrors is reset even when the task is not the current one.
        /// </summary>
        private async Task ClearValidationErrors(WorkTask workTaskUpdated)
        {
            var path = ErrorPathBuilder.ForTask(workTaskUpdated.UserProfileConnectionId, workTaskUpdated.ParentId.Value, workTaskUpdated.Id.Value);

            await _offlineStore.Errors.DeleteErrorsAsync(path, ErrorType.Validation);

            HasErrors = false;
        }

        private bool CompletionReadingRequired(WorkTask task)
        {
            // Non-planned tasks need a reading only when the non-usage reading flag is true. A
            // null flag counts as not required.
            if ((task.TaskSchedulingKind != (int)WorkTaskSchedulingKind.PLANNED) && (task.TaskIsNonUsageBasedReadingRequired != true))
            {
                return false;
            }

            // Sub tasks, follow-up tasks and tasks without a meter do not take a completion
            // reading.
            if (task.IsSubTask || task.IsFollowUpTask || task.TaskMeterId == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A failed fetch shows an error alert but still returns whatever the store produced.
        /// UpdateStateRules treats null options as scan-to-start being off.
        /// </summary>
        private async Task<SystemOptions> FetchSystemOptions(int userProfileConnectionId)
        {
            var fetchResults = new Notification();

            var systemOptions = await _offlineStore.Settings.FetchSystemOptionsAsync(userProfileConnectionId, fetchResults);

            if (!fetchResults.IsValid())
            {
                await ShowAlertAsync("SystemOptions fetch error:" + fetchResults, AlertSeverity.Error);
            }

            return systemOptions;
        }

        /// <summary>
        /// True when any task sharing the asset task id is a follow-up task.
        /// </summary>
        private bool HasAnyFollowUpTasks(WorkTask workTask)
        {
            return Tasks.Any(x => x.AssetTaskId == workTask.AssetTaskId && x.IsFollowUpTask);
        }

        /// <summary>
        /// Inclusive range check; any negative index, including -1 from IndexOf, fails.
        /// </summary>
        private bool InBounds(int index, int maxIndex)
        {
            return index >= 0 && index <= maxIndex;
        }

        /// <summary>
        /// Replaces the entry with the same Id at the same position, which preserves the order used
        /// for stepping. A task missing from the list is ignored, not added.
        /// </summary>
        private void MaintainTaskList(WorkTask task)
        {
            var workTaskFound = Tasks.FirstOrDefault(x => x.Id == task.Id);

            if (workTaskFound != null)
            {
                var index = Tasks.IndexOf(workTaskFound);

                Tasks.Remove(workTaskFound);

                Tasks.Insert(index, task);
            }
        }

        /// <summary>
        /// Only a main task with a meter can pass its reading on, and only when its
        /// CompletedOnMeterReading differs from OldModel.
        /// </summary>
        private async Task MeterReadingAssistAsync(WorkTask justSavedWorkTask, Notification results)
        {
            // Meter reading assist

            if (justSavedWorkTask.TaskMeterId != null && justSavedWorkTask.IsMainTask)
            {
                var workTasksWithCompletedOnMeterReading = new List<WorkTask>();

                if (OldModel.CompletedOnMeterReading != justSavedWorkTask.CompletedOnMeterReading)
                {
                    // For related tasks, identify the tasks with the same meter id that require a meter reading

                    var relatedTasks = Tasks.Where(
                        x =>
                            x.TaskMeterId == justSavedWorkTask.TaskMeterId
                            && x.GroupKey != justSavedWorkTask.GroupKey
                            && x.IsMainTask)
                        .ToList();

                    foreach (var relatedTask in relatedTasks)
                    {
                        if (CompletionReadingRequired(relatedTask)
                            && relatedTask.CompletedOnMeterReading != justSavedWorkTask.CompletedOnMeterReading)
                        {
                            workTasksWithCompletedOnMeterReading.Add(relatedTask);
                        }
                    }
                }

                // Confirm before updating all of the selected work tasks

                if (workTasksWithCompletedOnMeterReading.Count > 0)
                {
                    // Related tasks change only if the user answers Yes; No leaves them and the
                    // results untouched.
                    var button = await ShowConfirmationAsync(AppResources.MessageMeterReadingAssist, AppResources.CaptionMeterReadingAssist, ConfirmationButton.YesNo);

                    if (button == ConfirmationButtonResult.Yes)
                    {
                        // Apply the reading to all of the related tasks

                        foreach (var workTask in workTasksWithCompletedOnMeterReading)
                        {
                            workTask.CompletedOnMeterReading = justSavedWorkTask.CompletedOnMeterReading;
                        }

                        // Save

                        await ApplyingMeterReadingAssistChangesAsync(workTasksWithCompletedOnMeterReading, results);
                    }
                }
            }
        }

        /// <summary>
        /// The toast needs all of these: inspection passed changed since the last save, and the
        /// task is now complete, not passed, a main task, and has follow-up tasks. The flag is
        /// reset after every check, so a later unrelated save does not repeat the toast.
        /// </summary>
        private async Task NotifyFollowUpTasksAvailableAsync()
        {
            if (_notifyInspectionPassedChanged
                && WorkTask.IsComplete == true
                && WorkTask.InspectionPassed != true
                && WorkTask.IsMainTask
                && HasAnyFollowUpTasks(WorkTask))
            {
                await ShowToastAsync(AppResources.MessageFollowUpTasksAvailable);
            }

            _notifyInspectionPassedChanged = false;
        }

        /// <summary>
        /// Unsubscribes first, so one scan is handled once. A barcode, skip reason text or skip
        /// reason id activates the task, which is saved and then recorded as started with the skip
        /// details and input method. A failure shows an alert. When none of these are present, for
        /// example a cancelled scan, only the rules are refreshed.
        /// </summary>
        private async void OnScanCompleted(ScanCompletedEvent @event)
        {
            _scanCompletedToken?.Dispose();
            _scanCompletedToken = null;

            ScanSkipReason = @event.Args.SkipReason;
            ScanSkipReasonId = @event.Args.SkipReasonId;
            BarcodeInputMethod = @event.Args.BarcodeInputMethod;

            if (!string.IsNullOrWhiteSpace(@event.Args.Barcode) || !string.IsNullOrWhiteSpace(ScanSkipReason) || ScanSkipReasonId != null)
            {
                WorkTask.IsActivated = true;

                var results = new Notification();

                // Saves the activation before the start is recorded in the offline store.
                await SaveChangesAsync();

                results.AddRange(
                    await _offlineStore.WorkTasks.StartWorkTaskAsync(
                        WorkOrder.Id.Value,
                        WorkTask.Id.Value,
                        ScanSkipReason,
                        ScanSkipReasonId,
                        BarcodeInputMethod,
                        results));

                if (!results.IsValid())
                {
                    await ShowAlertAsync($"Start work task with Id {WorkTask.Id} error:" + results, AlertSeverity.Error);
                }
            }

            UpdateStateRules();
        }

        /// <summary>
        /// Scanning is offered only when the task has an asset barcode, and nothing happens without
        /// camera permission. A task with no barcode is activated and saved directly.
        /// </summary>
        private async Task ScanToStartAsync()
        {
            // If the work task has any assets set then allow scanning for an asset

            if (!string.IsNullOrWhiteSpace(WorkTask.TaskAssetBarcode))
            {
                if (await _appPermissions.AllowUseCameraAsync())
                {
                    // Subscribes before navigating so the result published by the scan screen
                    // reaches OnScanCompleted on the main thread.
                    _scanCompletedToken = Messenger.SubscribeOnMainThread<ScanCompletedEvent>(OnScanCompleted);

                    Mxp.App.NavigationService().ShowScanTaskAsset(WorkTask);
                }
            }
            else
            {
                // No assets are associated with the work task and no skipping required

                WorkTask.IsActivated = true;

                await SaveChangesAsync();
            }
        }

        /// <summary>
        /// Navigation is synchronous; a completed task is returned to fit the async command.
        /// </summary>
        private Task ShowErrors()
        {
            Mxp.App.NavigationService().ShowTaskErrors(WorkTask);

            return Task.FromResult<object>(null);
        }

        private void ShowSpares()
        {
            Mxp.App.NavigationService().ShowSpares(WorkTask);
        }

        /// <summary>
        /// false deactivates the task and saves it; true goes through scan-to-start.
        /// </summary>
        private async Task StartWorkTask(bool isActivated)
        {
            if (!isActivated)
            {
                WorkTask.IsActivated = false;

                await SaveChangesAsync();
            }
            else
            {
                await ScanToStartAsync();
            }
        }

        /// <summary>
        /// Checks the same flag the UI binds to, so the command does nothing while changes are
        /// pending or at the last task.
        /// </summary>
        private void StepNext()
        {
            if (EnableStepNext)
            {
                PerformStepNext();
            }
        }

        /// <summary>
        /// Checks the same flag the UI binds to, so the command does nothing while changes are
        /// pending or at the first task.
        /// </summary>
        private void StepPrevious()
        {
            if (EnableStepPrevious)
            {
                PerformStepPrevious();
            }
        }

        private void ViewAssetDetails()
        {
            Mxp.App.NavigationService().ShowAssetPath(WorkTask);
        }

        private void ViewComponentDetails()
        {
            Mxp.App.NavigationService().ShowComponentPath(WorkTask);
        }

        #endregion
    }
}
