/*
 * Drives the task list screen for one work order. It loads the order's work tasks from the offline
 * store and filters the main tasks by All, Done, NotDone or Errors, by scan activation and by
 * search text. A factory then turns the filtered list into the TaskItemViewModel rows bound as
 * Tasks. WorkOrderId must be set by Initialise or LoadState before StartAsync, which fetches
 * system options, the grouping and sorting columns, and then the tasks. _workTasksData is the
 * shared raw list: each messenger handler changes it and then filters again. The task, error and
 * work order update events are ignored while a completion background task runs for this order, and
 * that completion reports back through its own one-shot event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Hints;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Factories;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.Tasks;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    /// <summary>
    /// Selection helpers such as SelectedItems, ToggleSelection, SelectAll, DeselectAll and
    /// ApplySelectionState are inherited from MxpListViewModel and used throughout; this class
    /// decides which rows may be selected and when selection mode is on.
    /// </summary>
    public class TasksViewModel : MxpListViewModel, ITasksViewModel
    {
        private readonly IAppPermissions _appPermissions;
        /// <summary>
        /// Unfiltered task list for the work order: main, sub and follow-up tasks together.
        /// FilterTasks re-sorts it on every call, fetches and completion results replace it, and
        /// event handlers change its items in place.
        /// </summary>
        private List<WorkTask> _workTasksData = new List<WorkTask>();
        /// <summary>
        /// Row states restored from saved state, passed to every top-level factory call so that
        /// grouping and expansion come back after the view is recreated.
        /// </summary>
        private List<WorkTaskState> _workTaskStateList = new List<WorkTaskState>();
        /// <summary>
        /// Non-null only while a completion started by CompleteWorkTasks is running; the completed
        /// handler sets it back to null, and BusyCompletingTasks reads it.
        /// </summary>
        private IApplicationBackgroundTask<CompleteWorkTasksBackgroundTaskContext> _completeAllBackgroundTask;
        private IMxpViewProgressUpdate _completeAllSpinner;
        /// <summary>
        /// Token for the one-shot subscription to the completion event, disposed in
        /// OnCompleteAllWorkTasksCompleted.
        /// </summary>
        private MvxSubscriptionToken _completeAllTasksToken;
        private WorkOrderTasksContextMenu _contextMenu;
        /// <summary>
        /// Caches the active profile connection id on first read so that later fetches use the same
        /// connection.
        /// </summary>
        private int? _currentUserProfileConnectionId;
        private MvxSubscriptionToken _expandWorkTaskEventToken;
        /// <summary>
        /// Main tasks that passed the last FilterTasks call; ToggleAssetGrouping uses it to limit
        /// which tasks appear when an asset group expands.
        /// </summary>
        private List<WorkTask> _filteredWorkTasks;
        private IMvxCommand _filterListByErrorsCommand;
        private TaskListFilterTags _filterTags;
        private MvxSubscriptionToken _groupingCompleteToken;
        private bool _hasErrors;
        private bool _hasListErrors;
        private bool _isRefreshing;
        private bool _isScanBarHidden;
        /// <summary>
        /// Filter to return to when FilterByErrors turns the error view off again.
        /// </summary>
        private TasksFilter _lastKnownFilter = TasksFilter.All;
        private bool _listFilteredByErrors;
        private ListGroupingColumn _listGroupingColumn;
        private ListSortingColumn _listSortingColumn;
        private WorkTasksListSettings _listSettings;
        private readonly IOfflineStore _offlineStore;
        private MvxSubscriptionToken _scanCompletedToken;
        private IMvxAsyncCommand _showErrorsCommand;
        private string _showErrorsLabel;
        private bool _showErrorsOnly;
        private MvxSubscriptionToken _sortingGroupingSettingsChangedToken;
        private SystemOptions _systemOptions;
        private ObservableCollection<TaskItemViewModel> _tasks;
        /// <summary>
        /// These three tags are kept as fields so FilterTasks can update their Count values
        /// directly.
        /// </summary>
        private readonly FilterTag _viewAllFilter;
        private readonly FilterTag _viewDoneFilter;
        private readonly FilterTag _viewNotDoneFilter;
        private WorkOrder _workOrder;
        private MvxSubscriptionToken _workOrderErrorsUpdatedToken;
        private MvxSubscriptionToken _workOrdersUpdatedToken;
        private readonly IItemViewModelFactory<WorkTasksFactoryContext, ObservableCollection<TaskItemViewModel>> _workTasksFactory;
        private readonly IWorkTasksHelper _workTasksHelper;
        private MvxSubscriptionToken _workTasksUpdatedEventToken;

        public TasksViewModel(IOfflineStore offlineStore,
            IItemViewModelFactory<WorkTasksFactoryContext, ObservableCollection<TaskItemViewModel>> workTasksFactory,
            IWorkTasksHelper workTasksHelper, IAppPermissions appPermissions)
        {
            // The three completion commands share CanCompleteAll as their can-execute check, so
            // they depend on whether the loaded work order allows feedback edits.
            ViewTaskCommand = new MvxAsyncCommand<TaskItemViewModel>(ViewTaskAsync);
            CompleteAllCommand = new MvxCommand(CompleteAll, () => CanCompleteAll);
            CompleteSelectedTasksCommand = new MvxCommand(CompleteSelectedTasks, () => CanCompleteAll);
            CompleteGroupTasksCommand = new MvxCommand<TaskItemViewModel>(CompleteGroupTasks, x => CanCompleteAll);
            // Unlike FilterListByErrorsCommand, this command stores Errors in
            // ListSettings.TasksFilter, so the error view persists through the saved list
            // settings.
            ViewErrorsCommand = new MvxCommand(() =>
            {
                FilterTasksAndAssignAndApplySelectionState(TasksFilter.Errors);
            });
            FilterTasksCommand = new MvxCommand(FilterTasks);
            RefreshTasksCommand = new MvxAsyncCommand(RefreshAsync);
            FilterListByErrorsCommand = new MvxCommand(FilterByErrors);
            ShowErrorsCommand = new MvxAsyncCommand(ShowErrors);
            SelectAllCommand = new MvxCommand(SelectAll);
            SelectFilterTagCommand = new MvxCommand<FilterTag>(SelectFilterTag);
            DeselectAllCommand = new MvxCommand(DeselectAllLocal);
            SelectWorkTaskCommand = new MvxAsyncCommand<TaskItemViewModel>(SelectWorkTaskAsync);
            HideContextMenuCommand = new MvxCommand(HideContextMenu);
            ShowGroupingsViewCommand = new MvxCommand(ShowGroupingsView);
            ScanToActivateCommand = new MvxAsyncCommand(ScanToActivateAsync);
            UndoScanToActivateCommand = new MvxCommand(UndoScanToActivateAsync);
            // The tags are added in the order All, NotDone, Done, and their Id values (0, 2, 1)
            // are set separately from that order. Each tag's SelectCommand stores its filter,
            // re-filters and reapplies the selection.
            _filterTags = new TaskListFilterTags
            {
                (_viewAllFilter = new FilterTag
                {
                    Id = 0,
                    DisplayName = AppResources.LabelAll,
                    SelectCommand = new MvxCommand(() => FilterTasksAndAssignAndApplySelectionState(TasksFilter.All))
                }),
                (_viewNotDoneFilter = new FilterTag
                {
                    Id = 2,
                    DisplayName = AppResources.LabelNotDone,
                    SelectCommand = new MvxCommand(() => FilterTasksAndAssignAndApplySelectionState(TasksFilter.NotDone))
                }),
                (_viewDoneFilter = new FilterTag
                {
                    Id = 1,
                    DisplayName = AppResources.LabelDone,
                    SelectCommand = new MvxCommand(() => FilterTasksAndAssignAndApplySelectionState(TasksFilter.Done))
                })
            };

            _offlineStore = offlineStore;
            _workTasksFactory = workTasksFactory;
            _workTasksHelper = workTasksHelper;
            _appPermissions = appPermissions;
            // This goes through the ListSettings setter, which selects a tag from FilterTags, so
            // it has to come after _filterTags is built.
            ListSettings = new WorkTasksListSettings();
        }

        public IMvxCommand FilterListByErrorsCommand
        {
            get => _filterListByErrorsCommand;
            set => SetProperty(ref _filterListByErrorsCommand, value);
        }

        public bool HasErrors
        {
            get => _hasErrors;
            set => SetProperty(ref _hasErrors, value);
        }

        public bool HasListErrors
        {
            get => _hasListErrors;
            set => SetProperty(ref _hasListErrors, value);
        }

        public bool ListFilteredByErrors
        {
            get => _listFilteredByErrors;
            set => SetProperty(ref _listFilteredByErrors, value);
        }

        public IMvxAsyncCommand ShowErrorsCommand
        {
            get => _showErrorsCommand;
            set => SetProperty(ref _showErrorsCommand, value);
        }

        /// <summary>
        /// A missing "WorkOrderId" falls back to 0.
        /// </summary>
        public override void Initialise(IMxpBundle parameters)
        {
            WorkOrderId = parameters.Read("WorkOrderId", 0);
        }

        /// <summary>
        /// Restores the list settings, the row states later passed to the factory, the refresh flag
        /// and the context menu. Setting ContextMenu also restores the selection mode through its
        /// setter.
        /// </summary>
        public override void LoadState(IMxpBundle state)
        {
            base.LoadState(state);
            ListSettings = state.Read<WorkTasksListSettings>("ListSettings", null);
            WorkOrderId = state.Read("WorkOrderId", 0);
            _workTaskStateList = state.Read("WorkTasksState", new List<WorkTaskState>());
            IsRefreshing = state.Read("IsRefreshing", false);
            ContextMenu =
                state.Read("ListContextMenu", WorkOrderTasksContextMenu.HideContextMenu);
        }

        /// <summary>
        /// The saved row states come from the currently bound Tasks, so expansion and grouping
        /// state is saved as displayed, including rows added by expanding.
        /// </summary>
        public override void SaveState(IMxpBundle state)
        {
            base.SaveState(state);
            var workTaskStates = Tasks.Select(x => x.WorkTaskState).ToList();
            state.Write("ListSettings", ListSettings);
            state.Write("WorkOrderId", WorkOrderId);
            state.Write("WorkTasksState", workTaskStates);
            state.Write("IsRefreshing", IsRefreshing);
        }

        /// <summary>
        /// Order matters here. System options decide whether the scan bar is visible. The grouping
        /// and sorting columns must be loaded before FetchWorkTasksAsync, because FilterTasks sorts
        /// and builds rows with them. The filter is reset to All on every start, whatever LoadState
        /// restored.
        /// </summary>
        public override async Task StartAsync()
        {
            SystemOptions = await FetchSystemOptions(CurrentUserProfileConnectionId);
            // The scan bar shows only when WorkTaskScanToStart is exactly true; null options or a
            // null flag hide it.
            IsScanBarHidden = SystemOptions?.WorkTaskScanToStart != true;
            ListSettings.TasksFilter = TasksFilter.All;
            // The second argument to FetchWorkTaskAsync is passed as true, the same as in the task
            // fetch below.
            WorkOrder = await _offlineStore.WorkOrders.FetchWorkOrderAsync(WorkOrderId, true);
            var results = new Notification();
            ListGroupingColumn =
                await _offlineStore.Settings.FetchListGroupingColumnAsync(CurrentUserProfileConnectionId, ListType.Tasks,
                    results);
            if (!results.IsValid()) await ShowAlertAsync(results.ToString());
            await FetchListSortingColumnAsync();
            await FetchWorkTasksAsync();
        }

        /// <summary>
        /// With no work order loaded yet this evaluates to true, so the completion commands are
        /// enabled until the order arrives.
        /// </summary>
        public bool CanCompleteAll => WorkOrder?.CanEditFeedback() ?? true;

        public IMvxCommand CompleteAllCommand { get; set; }

        public IMvxCommand<TaskItemViewModel> CompleteGroupTasksCommand { get; set; }

        public IMvxCommand CompleteSelectedTasksCommand { get; set; }

        public TaskListFilterTags FilterTags
        {
            get => _filterTags;
            set => SetProperty(ref _filterTags, value);
        }

        public IMvxCommand FilterTasksCommand { get; set; }

        public IMvxCommand HideContextMenuCommand { get; set; }

        public IMvxAsyncCommand RefreshTasksCommand { get; set; }

        public IMvxCommand SelectAllCommand { get; set; }

        public IMvxCommand<FilterTag> SelectFilterTagCommand { get; set; }

        public IMvxAsyncCommand<TaskItemViewModel> SelectWorkTaskCommand { get; set; }

        public IMvxCommand ShowGroupingsViewCommand { get; set; }

        /// <summary>
        /// Reads never return null: an empty collection is created on first access. FilterTasks and
        /// ToggleSubAndFollowUpTasks replace the whole collection rather than editing the bound
        /// one.
        /// </summary>
        public ObservableCollection<TaskItemViewModel> Tasks
        {
            get => _tasks ?? (_tasks = new ObservableCollection<TaskItemViewModel>());
            set => SetProperty(ref _tasks, value);
        }

        public IMvxCommand ViewErrorsCommand { get; set; }

        public IMvxAsyncCommand<TaskItemViewModel> ViewTaskCommand { get; set; }

        /// <summary>
        /// The presentation hint is sent only when the value actually changes, but SelectionState
        /// is set on every assignment: HideContextMenu gives None and any other menu gives
        /// Multiple, which is what ViewTaskAsync checks.
        /// </summary>
        public WorkOrderTasksContextMenu ContextMenu
        {
            get => _contextMenu;
            set
            {
                if (SetProperty(ref _contextMenu, value))
                    ChangePresentation(new WorkOrderTasksContextMenuHint(this, _contextMenu));
                SelectionState = value == WorkOrderTasksContextMenu.HideContextMenu
                    ? SelectionState.None
                    : SelectionState.Multiple;
            }
        }

        public ICommand DeselectAllCommand { get; set; }

        /// <summary>
        /// True once a non-blank barcode has been stored by OnScanCompleted; this property does not
        /// notify by itself, so OnScanCompleted raises its change.
        /// </summary>
        public bool FilteredOnScanned =>
            !string.IsNullOrWhiteSpace(ListSettings.ScannedBarcode);

        /// <summary>
        /// A computed property with no change notification of its own; every place that changes
        /// IsActivated raises it by hand, and UpdateHasAtLeastOneActivated lets other code do the
        /// same.
        /// </summary>
        public bool HasAtLeastOneActivated => _workTasksData.Exists(x => x.IsActivated);

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }
        public bool IsScanBarHidden
        {
            get => _isScanBarHidden;
            set => SetProperty(ref _isScanBarHidden, value);
        }

        /// <summary>
        /// When no grouping column was set, or the store returned null, a "None" grouping is
        /// created on first read and kept.
        /// </summary>
        public ListGroupingColumn ListGroupingColumn
        {
            get
            {
                if (_listGroupingColumn == null)
                    _listGroupingColumn = new ListGroupingColumn
                    {
                        ColumnName = "None",
                        DisplayName = AppResources.LabelNone
                    };

                return _listGroupingColumn;
            }

            set => _listGroupingColumn = value;
        }

        /// <summary>
        /// Same fallback as grouping: a "Default" sorting column is created on first read when none
        /// is set.
        /// </summary>
        public ListSortingColumn ListSortingColumn
        {
            get
            {
                if (_listSortingColumn == null)
                    _listSortingColumn = new ListSortingColumn
                    {
                        ColumnName = "Default",
                        DisplayName = AppResources.LabelDefault
                    };

                return _listSortingColumn;
            }

            set => _listSortingColumn = value;
        }

        public WorkTasksListSettings ListSettings
        {
            get => _listSettings;
            set
            {
                // Reselects the tag whose index equals the new TasksFilter. Errors is not one of
                // the three tags, so no tag is reselected for it.
                if (SetProperty(ref _listSettings, value) && _listSettings.TasksFilter != TasksFilter.Errors)
                    SelectFilterTag(FilterTags[_listSettings.TasksFilter]);
            }
        }

        public IMvxAsyncCommand ScanToActivateCommand { get; set; }

        public string ShowErrorsLabel
        {
            get => _showErrorsLabel;
            set => SetProperty(ref _showErrorsLabel, value);
        }

        public bool ShowErrorsOnly
        {
            get => _showErrorsOnly;
            set => SetProperty(ref _showErrorsOnly, value);
        }

        /// <summary>
        /// The group count bar hides while the error view is on or any row is selected; since this
        /// is computed, callers raise its change after selection or filter changes.
        /// </summary>
        public bool ShowGroupCountsBar => ListFilteredByErrors == false && SelectionCount == 0;

        public SystemOptions SystemOptions
        {
            get => _systemOptions;
            private set => SetProperty(ref _systemOptions, value);
        }

        public IMvxCommand UndoScanToActivateCommand { get; set; }

        /// <summary>
        /// A new work order updates the toolbar with its code and notifies CanCompleteAll, which
        /// depends on it.
        /// </summary>
        public WorkOrder WorkOrder
        {
            get => _workOrder;
            set
            {
                if (SetProperty(ref _workOrder, value))
                {
                    ChangePresentation(new RefreshToolBarHint(this, _workOrder?.Code));

                    OnPropertyChanged(nameof(CanCompleteAll), false);
                }
            }
        }

        public int WorkOrderId { get; set; }

        /// <summary>
        /// Reads the active connection id on every access, unlike CurrentUserProfileConnectionId
        /// below, which keeps the first value it read.
        /// </summary>
        protected int CurrentUserConnectionId => Mxp.App.State().ActiveUserProfileConnection.Id.Value;

        private int CurrentUserProfileConnectionId
        {
            get
            {
                if (_currentUserProfileConnectionId.HasValue == false)
                    _currentUserProfileConnectionId = Mxp.App.State().ActiveUserProfileConnection.Id.Value;
                return _currentUserProfileConnectionId.Value;
            }
        }

        /// <summary>
        /// Lets code outside this class raise the change for HasAtLeastOneActivated after editing
        /// activation flags on tasks.
        /// </summary>
        public void UpdateHasAtLeastOneActivated()
        {
            OnPropertyChanged(nameof(HasAtLeastOneActivated), false);
        }

        /// <summary>
        /// All handlers are subscribed on the main thread, and the tokens are kept so
        /// OnUnsubscribeEvents can dispose them. The completion and scan subscriptions are
        /// separate, created only for the duration of one operation.
        /// </summary>
        protected override void OnSubscribeEvents()
        {
            base.OnSubscribeEvents();
            _expandWorkTaskEventToken =
                Mxp.Messenger.SubscribeOnMainThread<ExpandWorkTaskEvent>(ToggleSubAndFollowUpTasks);
            _workTasksUpdatedEventToken = Mxp.Messenger.SubscribeOnMainThread<WorkTasksUpdatedEvent>(WorkTaskUpdated);
            _workOrderErrorsUpdatedToken =
                Mxp.Messenger.SubscribeOnMainThread<WorkOrderErrorsUpdatedEvent>(OnWorkOrderErrorsUpdated);
            _workOrdersUpdatedToken = Mxp.Messenger.SubscribeOnMainThread<WorkOrdersUpdatedEvent>(OnWorkOrdersUpdated);
            _sortingGroupingSettingsChangedToken =
                Mxp.Messenger.SubscribeOnMainThread<SortingGroupingSelectionUpdatedEvent>(
                    OnSortingGroupingSettingsChanged);
            _groupingCompleteToken =
                Mxp.Messenger.SubscribeOnMainThread<CompleteGroupWorkTaskEvent>(OnGroupingComplete);
        }

        protected override void OnUnsubscribeEvents()
        {
            base.OnUnsubscribeEvents();
            _expandWorkTaskEventToken.Dispose();
            _workOrdersUpdatedToken.Dispose();
            _workTasksUpdatedEventToken.Dispose();
            _workOrderErrorsUpdatedToken.Dispose();
            _sortingGroupingSettingsChangedToken.Dispose();
            _groupingCompleteToken.Dispose();
        }

        /// <summary>
        /// True only while a completion is running whose context holds this same work order. For
        /// example, if order 12 is completing and this screen shows order 12, update events are
        /// skipped until the completed event clears the task.
        /// </summary>
        private bool BusyCompletingTasks() =>
            _completeAllBackgroundTask?.CurrentContext != null &&
            _completeAllBackgroundTask.CurrentContext.WorkOrder.Id == WorkOrder.Id;

        /// <summary>
        /// Completes only the tasks activated by the last scan; nothing starts when none are
        /// activated.
        /// </summary>
        private void CompleteActivatedTasks()
        {
            var activatedWorkTasks = _workTasksData.Where(x => x.IsActivated).ToList();

            if (activatedWorkTasks.Count > 0)
            {
                var taskIds = activatedWorkTasks.Select(x => x.Id.Value).Distinct().ToList();
                CompleteWorkTasks(taskIds);
            }
        }

        /// <summary>
        /// After a scan, "complete all" covers only the activated tasks. Otherwise it covers every
        /// task with a blank TaskAssetBarcode, so tasks bound to an asset barcode are left for
        /// scanning.
        /// </summary>
        private void CompleteAll()
        {
            if (HasAtLeastOneActivated)
                CompleteActivatedTasks();
            else
                CompleteTasksWithoutAssetBarcodes();
        }

        /// <summary>
        /// Only asset group rows (with a TaskAsset) act here. The set is every main task with that
        /// asset code plus the sub tasks sharing their AssetTaskId; follow-up tasks are not
        /// included. Nothing starts when the asset has no main tasks.
        /// </summary>
        private void CompleteGroupTasks(TaskItemViewModel taskItemViewModel)
        {
            if (taskItemViewModel.TaskAsset == null) return;

            var assetGroupMainTasks = _workTasksData
                .Where(x => x.IsMainTask && x.TaskAssetCode == taskItemViewModel.TaskAsset.TaskAssetCode)
                .ToList();

            var assetGroupFollowUpTasks = _workTasksData.Where(x => x.IsSubTask &&
                                                                    assetGroupMainTasks.Any(y =>
                                                                        y.AssetTaskId == x.AssetTaskId)).ToList();

            var tasks = new List<WorkTask>();
            tasks.AddRange(assetGroupMainTasks);
            tasks.AddRange(assetGroupFollowUpTasks);
            if (assetGroupMainTasks.Count > 0)
            {
                var taskIds = tasks.Select(x => x.Id.Value).Distinct().ToList();
                CompleteWorkTasks(taskIds);
            }
        }

        /// <summary>
        /// The finally block hides the menu and clears the selection even when starting the
        /// completion throws or nothing was selected.
        /// </summary>
        private void CompleteSelectedTasks()
        {
            try
            {
                if (SelectedItems.Count > 0)
                {
                    // Selected rows are cast to TaskItemViewModel and duplicate task ids are
                    // removed before starting.
                    var taskIds = SelectedItems.Cast<TaskItemViewModel>().Select(x => x.WorkTask.Id.Value).Distinct()
                        .ToList();
                    CompleteWorkTasks(taskIds);
                }
            }
            finally
            {
                HideContextMenu();
            }
        }

        private void CompleteTasksWithoutAssetBarcodes()
        {
            var tasksWithoutAssetBarcodes = _workTasksData.Where(x => string.IsNullOrWhiteSpace(x.TaskAssetBarcode))
                .ToList();

            if (tasksWithoutAssetBarcodes.Count > 0)
            {
                var taskIds = tasksWithoutAssetBarcodes.Select(x => x.Id.Value).Distinct().ToList();
                CompleteWorkTasks(taskIds);
            }
        }

        /// <summary>
        /// The spinner and the completion subscription are set up before the background task
        /// starts, so the completed event cannot arrive unheard. StartAsync is not awaited; the
        /// result comes back only through CompleteWorkTasksCompletedEvent.
        /// </summary>
        private void CompleteWorkTasks(IEnumerable<int> taskIds)
        {
            _completeAllSpinner = ShowProgressSpinner(AppResources.CompletingTasks);
            _completeAllTasksToken =
                Mxp.Messenger.SubscribeOnMainThread<CompleteWorkTasksCompletedEvent>(OnCompleteAllWorkTasksCompleted);
            _completeAllBackgroundTask = Mxp.IoC.Resolve<IApplicationBackgroundTask<CompleteWorkTasksBackgroundTaskContext>>();

            // The work order and a list copy of the ids go into the context, which
            // BusyCompletingTasks compares against the current order.
            _completeAllBackgroundTask.StartAsync(new CompleteWorkTasksBackgroundTaskContext(WorkOrder, taskIds.ToList()));
        }

        /// <summary>
        /// ShowGroupCountsBar depends on the selection count, so it is notified after deselecting.
        /// </summary>
        private void DeselectAllLocal()
        {
            DeselectAll();
            OnPropertyChanged(nameof(ShowGroupCountsBar), false);
        }

        /// <summary>
        /// A main task counts as done when it is complete and all sub tasks with its AssetTaskId
        /// are complete. If its inspection explicitly failed, it also needs no incomplete follow-up
        /// task that is still active. With InspectionPassed null or true, follow-ups are ignored.
        /// Example: main complete, inspection failed, one incomplete active follow-up gives not
        /// done.
        /// </summary>
        private bool DoneTask(WorkTask mainTask)
        {
            var done = false;

            var taskFollowUpTasks = _workTasksData.Where(x =>
                x.IsFollowUpTask && x.AssetTaskId == mainTask.AssetTaskId).ToList();

            var taskSubTasks = _workTasksData.Where(x => x.IsSubTask && x.AssetTaskId == mainTask.AssetTaskId)
                .ToList();

            if (mainTask.IsComplete == true &&
                !(mainTask.InspectionPassed.HasValue && mainTask.InspectionPassed.Value == false && taskFollowUpTasks
                      .Any(x => !x.IsComplete.GetValueOrDefault() && x.ComputeTaskIsActive(_workTasksData)))
                && !taskSubTasks.Any(x => x.IsComplete != true)) done = true;

            return done;
        }

        /// <summary>
        /// Errors are shown as an alert but do not stop startup; whatever the store returned,
        /// possibly null, is still returned and handled by the null-tolerant scan bar check.
        /// </summary>
        private async Task<SystemOptions> FetchSystemOptions(int userProfileConnectionId)
        {
            var fetchResults = new Notification();
            var systemOptions =
                await _offlineStore.Settings.FetchSystemOptionsAsync(userProfileConnectionId, fetchResults);
            if (!fetchResults.IsValid()) await ShowAlertAsync("SystemOptions fetch error:" + fetchResults);
            return systemOptions;
        }

        /// <summary>
        /// Unlike the grouping fetch in StartAsync, the results of this fetch are not shown to the
        /// user.
        /// </summary>
        private async Task FetchListSortingColumnAsync()
        {
            var results = new Notification();
            ListSortingColumn =
                await _offlineStore.Settings.FetchListSortingColumnAsync(CurrentUserProfileConnectionId, ListType.Tasks,
                    results);
        }

        /// <summary>
        /// Replaces _workTasksData before the validity check, so on a failed fetch the data changes
        /// but the rows are not rebuilt; only the alert appears.
        /// </summary>
        private async Task FetchWorkTasksAsync()
        {
            var results = new Notification();

            _workTasksData = await _offlineStore.WorkTasks.FetchTasksAsync(WorkOrderId, results, true);

            OnPropertyChanged(nameof(HasAtLeastOneActivated), false);

            if (results.IsValid())
                FilterTasks(ListSettings.TasksFilter);
            else
                await ShowAlertAsync(results.ToString());
        }

        /// <summary>
        /// Toggles the error view without touching ListSettings.TasksFilter. Turning it on
        /// remembers the current filter; turning it off restores that remembered filter.
        /// </summary>
        private void FilterByErrors()
        {
            if (ListFilteredByErrors)
            {
                ListFilteredByErrors = false;
                FilterTasks(_lastKnownFilter);
            }
            else
            {
                _lastKnownFilter = ListSettings.TasksFilter;
                ListFilteredByErrors = true;
                FilterTasks(TasksFilter.Errors);
            }
        }

        private void FilterTasks()
        {
            FilterTasks(ListSettings.TasksFilter);
        }

        /// <summary>
        /// Runs the filter steps in order: sort the raw list, take the main tasks, apply the status
        /// filter, keep only activated tasks if any exist, apply the search text, update the tag
        /// counts and error flags, and build the rows. Only main tasks enter _filteredWorkTasks;
        /// the factory also gets the full list to build their children.
        /// </summary>
        private void FilterTasks(TasksFilter filter)
        {
            _workTasksData = _workTasksHelper.SortTasksByMainTaskGroups(_workTasksData, ListSortingColumn);
            _filteredWorkTasks = new List<WorkTask>();

            var mainTasks = _workTasksData.Where(x => x.IsMainTask).ToList();

            // In the error view, a main task is listed if it has errors itself, or if any sub or
            // follow-up task sharing its AssetTaskId has errors. The All checks keep a main task
            // from being added twice.
            if (filter == TasksFilter.Errors)
            {
                var subTaskErrors = _workTasksData.Where(x => x.IsSubTask && x.ErrorCount > 0).ToList();
                var followUpTaskErrors = _workTasksData.Where(x => x.IsFollowUpTask && x.ErrorCount > 0).ToList();
                var mainTaskErrors = _workTasksData.Where(x => x.IsMainTask && x.ErrorCount > 0).ToList();
                foreach (var mainTask in mainTasks)
                    if (_filteredWorkTasks.All(x => x.Id != mainTask.Id) &&
                        mainTaskErrors.Any(x => x.Id == mainTask.Id))
                        _filteredWorkTasks.Add(mainTask);
                    else if (_filteredWorkTasks.All(x => x.Id != mainTask.Id) &&
                             subTaskErrors.Any(x => x.AssetTaskId == mainTask.AssetTaskId))
                        _filteredWorkTasks.Add(mainTask);
                    else if (_filteredWorkTasks.All(x => x.Id != mainTask.Id) &&
                             followUpTaskErrors.Any(x => x.AssetTaskId == mainTask.AssetTaskId))
                        _filteredWorkTasks.Add(mainTask);
            }
            else
            {
                // A filter other than All, Done or NotDone adds no main tasks here.
                foreach (var mainTask in mainTasks)
                    if (filter == TasksFilter.All)
                        _filteredWorkTasks.Add(mainTask);
                    else if (filter == TasksFilter.Done)
                    {
                        if (DoneTask(mainTask)) _filteredWorkTasks.Add(mainTask);
                    }
                    else if (filter == TasksFilter.NotDone)
                    {
                        if (NotDoneTask(mainTask)) _filteredWorkTasks.Add(mainTask);
                    }
            }

            // Once any task is activated by scanning, only activated main tasks remain, whichever
            // status filter is chosen.
            if (HasAtLeastOneActivated)
            {
                _filteredWorkTasks = _filteredWorkTasks.Where(x => x.IsActivated).ToList();
            }

            // The search is applied after activation, so both restrictions combine.
            if (!string.IsNullOrEmpty(ListSettings.SearchString))
            {
                _filteredWorkTasks = _filteredWorkTasks.Where(x => Match(x, ListSettings.SearchString)).ToList();
            }

            // Counts are taken over all main tasks, not the filtered list, so they ignore search
            // and activation. Since NotDoneTask's condition negates DoneTask's, the Done and
            // NotDone counts add up to the All count.
            _viewAllFilter.Count = mainTasks.Count;
            _viewDoneFilter.Count = mainTasks.Count(DoneTask);
            _viewNotDoneFilter.Count = mainTasks.Count(NotDoneTask);

            // Both error flags follow whether any task, not only a listed one, has errors; when
            // none do, the error view is switched off so the toggle cannot stay on with nothing to
            // show.
            var hasErrors = _workTasksData.Any(x => x.ErrorCount > 0);
            HasErrors = hasErrors;
            HasListErrors = hasErrors;
            if (hasErrors == false)
                ListFilteredByErrors = false;

            OnPropertyChanged(nameof(ShowGroupCountsBar), false);

            // Refresh tasks
            Tasks = _workTasksFactory.Create(new WorkTasksFactoryContext(_filteredWorkTasks, _workTaskStateList,
                _workTasksData, ListGroupingColumn, false));
        }

        /// <summary>
        /// The new rows are fresh objects, so the stored selection has to be reapplied after
        /// filtering.
        /// </summary>
        private void FilterTasksAndAssignAndApplySelectionState(TasksFilter filter)
        {
            ListSettings.TasksFilter = filter;
            FilterTasks(filter);
            ApplySelectionState(Tasks);
        }

        /// <summary>
        /// Setting ContextMenu to HideContextMenu also sets SelectionState to None through its
        /// setter; the deselect then clears the selected rows and the count bar.
        /// </summary>
        private void HideContextMenu()
        {
            ContextMenu = WorkOrderTasksContextMenu.HideContextMenu;
            DeselectAllCommand.Execute(null);
        }

        /// <summary>
        /// A task matches if the search term appears in any of its asset task description, task
        /// asset description, asset task code or task asset code. For example, "pump" matches a
        /// description of "Water Pump".
        /// </summary>
        private bool Match(WorkTask workTask, string searchTerm)
        {
            return Match(workTask.AssetTaskDescription, searchTerm) ||
                   Match(workTask.TaskAssetDescription, searchTerm) ||
                   Match(workTask.AssetTaskCode, searchTerm) || Match(workTask.TaskAssetCode, searchTerm);
        }

        /// <summary>
        /// Comparison uses ToUpperInvariant on both sides, so it is case-insensitive. A null or
        /// empty field never matches; FilterTasks calls this only with a non-empty term.
        /// </summary>
        private bool Match(string field, string contains)
        {
            var match = false;
            if (!string.IsNullOrEmpty(field)) match = field.ToUpperInvariant().Contains(contains.ToUpperInvariant());

            return match;
        }

        /// <summary>
        /// NotDone is true when the main task is incomplete, or when its inspection failed with an
        /// incomplete active follow-up, or when any sub task is incomplete. This is the exact
        /// negation of DoneTask's rule.
        /// </summary>
        private bool NotDoneTask(WorkTask mainTask)
        {
            var notDone = false;

            var taskFollowUpTasks = _workTasksData.Where(x =>
                x.IsFollowUpTask && x.AssetTaskId == mainTask.AssetTaskId).ToList();

            var taskSubTasks = _workTasksData.Where(x => x.IsSubTask && x.AssetTaskId == mainTask.AssetTaskId)
                .ToList();

            if (mainTask.IsComplete != true ||
                mainTask.InspectionPassed.HasValue && mainTask.InspectionPassed.Value == false && taskFollowUpTasks
                    .Any(x => x.IsComplete != true && x.ComputeTaskIsActive(_workTasksData))
                || taskSubTasks.Any(x => x.IsComplete != true)) notDone = true;

            return notDone;
        }

        /// <summary>
        /// Runs on the dispatcher. The subscription, spinner and busy state are cleared whatever
        /// the outcome. For this work order, the refreshed task list replaces the data and the scan
        /// activation flags are copied onto it by id, so a scan-limited view stays limited after
        /// completion.
        /// </summary>
        private void OnCompleteAllWorkTasksCompleted(CompleteWorkTasksCompletedEvent @event)
        {
            Mxp.Dispatcher.Invoke(() =>
            {
                Mxp.Insights.Track("TasksCompleteAll");
                _completeAllTasksToken.Dispose();
                _completeAllSpinner?.Dismiss();
                _completeAllSpinner = null;
                if (@event.Args.Results.IsValid())
                {
                    if (@event.Args.WorkOrder.Id.Value == WorkOrderId)
                    {
                        var activatedTaskIds = _workTasksData.Where(x => x.IsActivated)
                            .Select(y => y.Id.Value).ToList();

                        _workTasksData = @event.Args.LatestWorkOrderTasks;

                        foreach (var taskId in activatedTaskIds)
                            _workTasksData.First(
                                    x =>
                                        x.Id == taskId)
                                .IsActivated = true;

                        FilterTasksAndAssignAndApplySelectionState(ListSettings.TasksFilter);
                    }
                }
                else
                {
                    ShowAlertAsync(@event.Args.Results.ToString());
                }

                OnPropertyChanged(nameof(HasAtLeastOneActivated), false);
                // Clearing this ends BusyCompletingTasks, so update events are handled again.
                _completeAllBackgroundTask = null;
            });
        }

        /// <summary>
        /// Completion requests raised from an asset group row elsewhere go through the same command
        /// as the in-list action.
        /// </summary>
        private void OnGroupingComplete(CompleteGroupWorkTaskEvent @event)
        {
            var taskItemVm = @event.Args.WorkTaskItemViewModel;
            CompleteGroupTasksCommand.Execute(taskItemVm);
        }

        /// <summary>
        /// A one-shot handler: the token is disposed on arrival, so a new scan needs
        /// ScanToActivateAsync again. A blank barcode is stored but changes no activation.
        /// Otherwise activation is reset, and tasks whose TaskAssetBarcode equals the barcode
        /// exactly are activated. Each matched task is then started in the store in turn, and each
        /// failure shows an alert without stopping the rest.
        /// </summary>
        private async void OnScanCompleted(ScanCompletedEvent @event)
        {
            _scanCompletedToken?.Dispose();
            _scanCompletedToken = null;

            var barcodeInputMethod = @event.Args.BarcodeInputMethod;
            var barcode = @event.Args.Barcode;
            ListSettings.ScannedBarcode = barcode;
            OnPropertyChanged(nameof(FilteredOnScanned), false);

            if (!string.IsNullOrWhiteSpace(barcode))
            {
                _workTasksData.ForEach(x => x.IsActivated = false);

                var matchedAssetTasks = _workTasksData.Where(x => x.TaskAssetBarcode == barcode).ToList();

                matchedAssetTasks.ForEach(x => x.IsActivated = true);

                foreach (var workTask in matchedAssetTasks)
                {
                    var results = new Notification();
                    results.AddRange(await _offlineStore.WorkTasks.StartWorkTaskAsync(WorkOrder.Id.Value,
                        workTask.Id.Value, reason: null, preconfiguredReasonId: null, barcodeInputMethod: barcodeInputMethod, results: results));
                    if (!results.IsValid())
                        await ShowAlertAsync($"Start work task with Id {workTask.Id} error:" +
                                             results);
                }

                // The list is re-filtered after every start call has finished, so only activated
                // tasks are shown once the starts are done.
                OnPropertyChanged(nameof(HasAtLeastOneActivated), false);
                FilterTasks(ListSettings.TasksFilter);
            }
        }
        /// <summary>
        /// Events for other list types are ignored. The new columns are stored before filtering
        /// because FilterTasks sorts and groups with them.
        /// </summary>
        private void OnSortingGroupingSettingsChanged(SortingGroupingSelectionUpdatedEvent @event)
        {
            if (@event.Args.ListType == ListType.Tasks)
            {
                ListGroupingColumn = @event.Args.ListGroupingColumn;
                ListSortingColumn = @event.Args.ListSortingColumn;

                FilterTasksAndAssignAndApplySelectionState(ListSettings.TasksFilter);
            }
        }

        /// <summary>
        /// Ignored while completing. For each task, any deleted error record resets its count to 0,
        /// and any current record then sets the count to the number of its records. Example: 2
        /// deleted and 3 current records give 3; no records of either kind leave the count
        /// unchanged.
        /// </summary>
        private void OnWorkOrderErrorsUpdated(WorkOrderErrorsUpdatedEvent @event)
        {
            Mxp.Dispatcher.Invoke(() =>
            {
                if (BusyCompletingTasks() == false)
                {
                    foreach (var workTask in _workTasksData)
                    {
                        var deletedOrderErrors = @event.Args.DeletedRecords.Where(x => x.WorkTaskId == workTask.Id)
                            .ToList();
                        if (deletedOrderErrors.Count > 0) workTask.ErrorCount = 0;
                        var orderErrors = @event.Args.Records.Where(x => x.WorkTaskId == workTask.Id).ToList();
                        if (orderErrors.Count > 0) workTask.ErrorCount = orderErrors.Count;
                    }

                    FilterTasks(ListSettings.TasksFilter);
                }
            });
        }

        /// <summary>
        /// Only this screen's work order is taken from the event; if it is absent, nothing changes.
        /// </summary>
        private void OnWorkOrdersUpdated(WorkOrdersUpdatedEvent @event)
        {
            Mxp.Dispatcher.Invoke(() =>
            {
                if (BusyCompletingTasks() == false)
                {
                    var w = @event.Args.Records.FirstOrDefault(s => s.Id == WorkOrderId);
                    if (w != null) WorkOrder = w;
                }
            });
        }

        /// <summary>
        /// The IsRefreshing flag stops overlapping refreshes, and ToggleSubAndFollowUpTasks checks
        /// it so that rows are not expanded while the data is being replaced.
        /// </summary>
        private async Task RefreshAsync()
        {
            if (!IsRefreshing)
            {
                IsRefreshing = true;
                await FetchWorkTasksAsync();
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// The scan subscription is made before the scanner opens so its result is caught; when
        /// camera permission is refused, nothing happens.
        /// </summary>
        private async Task ScanToActivateAsync()
        {
            if (await _appPermissions.AllowUseCameraAsync())
            {
                _scanCompletedToken = Mxp.Messenger.SubscribeOnMainThread<ScanCompletedEvent>(OnScanCompleted);
                Mxp.App.NavigationService().ShowBarcodeScanner(BarcodeFromType.Task);
            }
        }

        /// <summary>
        /// Group rows and follow-up task rows are left out, matching the rule in
        /// SelectWorkTaskAsync that only main and sub tasks can be selected.
        /// </summary>
        private void SelectAll()
        {
            var validTasks = Tasks.Where(x => x.WorkTaskState.IsGroup == false &&
                                              (x.WorkTask.IsMainTask || x.WorkTask.IsSubTask)).ToList();
            SelectAll(validTasks);
        }

        private void SelectFilterTag(FilterTag filterTag)
        {
            FilterTags.SelectTag(filterTag);
        }

        /// <summary>
        /// Selecting a valid row shows the list actions menu, which also switches SelectionState to
        /// Multiple, and toggles the row. Rows without a WorkTask, such as group headers, are
        /// ignored.
        /// </summary>
        private async Task SelectWorkTaskAsync(TaskItemViewModel taskItemViewModel)
        {
            if (taskItemViewModel.WorkTask != null)
            {
                if (!(taskItemViewModel.WorkTask.IsMainTask || taskItemViewModel.WorkTask.IsSubTask))
                {
                    await ShowToastAsync(AppResources.MessageSelectMainTaskOrSubTask);
                }
                else
                {
                    ContextMenu = WorkOrderTasksContextMenu.ShowWorkTaskListActions;
                    ToggleSelection(taskItemViewModel);
                }
            }
        }

        /// <summary>
        /// Fetches the stored errors of each task with a non-zero ErrorCount into one shared
        /// Notification. Any failed fetch shows an alert instead of opening the error view, even
        /// when other fetches succeeded.
        /// </summary>
        private async Task ShowErrors()
        {
            var results = new Notification();
            var errors = new List<WorkOrderError>();
            var tasks = _workTasksData.Where(x => x.ErrorCount > 0).ToList();
            foreach (var task in tasks)
            {
                var taskErrors =
                    await _offlineStore.Errors.FetchErrorsAsync(ErrorPathBuilder.ForTask(task.UserProfileConnectionId, task.ParentId.Value, task.Id.Value), results);
                errors.AddRange(taskErrors);
            }

            if (results.IsValid())
                Mxp.App.NavigationService().ShowWorkOrderErrors(errors);
            else
                await ShowAlertAsync(results.ToString());
        }

        private void ShowGroupingsView()
        {
            Mxp.App.NavigationService().ShowGroupingAndSortingSettings(ListType.Tasks);
        }

        /// <summary>
        /// Works on the copy passed in from ToggleSubAndFollowUpTasks. Children are every task
        /// sharing an AssetTaskId with the asset's main tasks. Collapsing removes their rows, but
        /// keeps the tapped row. Because _filteredWorkTasks holds only main tasks, expanding builds
        /// rows for just this asset's main tasks that passed the current filter.
        /// </summary>
        private void ToggleAssetGrouping(ExpandWorkTaskEventArgs eventArgs,
            TaskItemViewModel taskItemViewModel, ObservableCollection<TaskItemViewModel> newTasks)
        {
            var assetGroupItem = newTasks.FirstOrDefault(x =>
                x.TaskAsset != null && x.TaskAsset.TaskAssetCode == taskItemViewModel.TaskAsset.TaskAssetCode);

            if (assetGroupItem is null) return;

            var childrenMainTasks = _workTasksData.Where(x =>
                x.IsMainTask && x.TaskAssetCode == taskItemViewModel.TaskAsset.TaskAssetCode).ToList();
            var children = _workTasksData.Where(x => childrenMainTasks.Any(y => y.AssetTaskId == x.AssetTaskId))
                .ToList();
            var filterTasks = children.Where(x => _filteredWorkTasks.Any(y => y.Id == x.Id)).ToList();
            if (assetGroupItem.WorkTaskState.IsExpanded)
            {
                assetGroupItem.WorkTaskState.IsExpanded = false;
                var itemsToRemove =
                    newTasks.Where(x => children.Any(c => x.WorkTask != null && x.WorkTask.Id == c.Id) &&
                                        x != eventArgs.WorkTaskItemViewModel).ToList();
                foreach (var item in itemsToRemove) newTasks.Remove(item);
            }
            else
            {
                assetGroupItem.WorkTaskState.IsExpanded = true;

                // Rows are inserted one by one directly after the asset header, keeping the order
                // the factory produced.
                var index = newTasks.IndexOf(assetGroupItem) + 1;
                var result = _workTasksFactory.Create(new WorkTasksFactoryContext(filterTasks,
                    new List<WorkTaskState>(), _workTasksData, ListGroupingColumn, groupingIsExpanded: true));

                // From the factory's output, only group rows and rows for this asset's tasks are
                // inserted; TaskIsActive is computed against the full task list as each row goes
                // in.
                foreach (var item in result)
                    if (item.WorkTaskState.IsGroup ||
                        (item.WorkTask != null && item.WorkTask.TaskAssetCode == taskItemViewModel.TaskAsset.TaskAssetCode)
                    )
                    {
                        item.TaskIsActive = item.WorkTask.ComputeTaskIsActive(_workTasksData);
                        newTasks.Insert(index, item);
                        index++;
                    }
            }
        }

        /// <summary>
        /// Children are all tasks sharing the main task's AssetTaskId, the main task included.
        /// isExpanded carries the enclosing asset header's state to the factory. Collapsing removes
        /// the child rows except the tapped one. Expanding inserts the factory's rows right after
        /// the main row, skipping non-group rows that have no task or are the main task itself, so
        /// that the main row is not duplicated.
        /// </summary>
        private void ToggleMainTaskGrouping(ExpandWorkTaskEventArgs eventArgs,
            TaskItemViewModel taskItemViewModel, ObservableCollection<TaskItemViewModel> newTasks)
        {
            var mainWorkTaskId = taskItemViewModel.WorkTask.Id.Value;

            var mainTaskItem = newTasks.FirstOrDefault(x =>
                x.WorkTaskState.IsGroup == false && x.WorkTask != null && x.WorkTask.Id == mainWorkTaskId);

            var isExpanded = newTasks.FirstOrDefault(x =>
                    x.TaskAsset != null && x.TaskAsset.TaskAssetCode == mainTaskItem.WorkTask.TaskAssetCode)
                ?.WorkTaskState
                ?.IsExpanded == true;

            if (mainTaskItem != null)
            {
                var children = _workTasksData
                    .Where(x => x.AssetTaskId == mainTaskItem.WorkTask.AssetTaskId)
                    .ToList();

                if (mainTaskItem.WorkTaskState.IsExpanded)
                {
                    mainTaskItem.WorkTaskState.IsExpanded = false;
                    {
                        var itemsToRemove =
                            newTasks.Where(x =>
                                children.Any(c => x.WorkTask != null && x.WorkTask.Id == c.Id) &&
                                x != eventArgs.WorkTaskItemViewModel).ToList();
                        foreach (var item in itemsToRemove) newTasks.Remove(item);
                    }
                }
                else
                {
                    mainTaskItem.WorkTaskState.IsExpanded = true;
                    var index = newTasks.IndexOf(mainTaskItem) + 1;
                    var result = _workTasksFactory.Create(new WorkTasksFactoryContext(
                        children, new List<WorkTaskState>(), _workTasksData, ListGroupingColumn,
                        groupingIsExpanded: isExpanded));

                    foreach (var item in result)
                        if (!item.WorkTaskState.IsGroup &&
                            (item.WorkTask == null || item.WorkTask.Id == mainTaskItem.WorkTask.Id)
                        ) continue;
                        else
                        {
                            item.TaskIsActive = item.WorkTask.ComputeTaskIsActive(_workTasksData);
                            newTasks.Insert(index, item);
                            index++;
                        }
                }
            }
        }

        /// <summary>
        /// Runs on the dispatcher and does nothing while refreshing or completing. A row with a
        /// TaskAsset but no WorkTask is an asset header; any other row is treated as a main task.
        /// Building a copy and assigning it replaces the bound list in one step.
        /// </summary>
        private void ToggleSubAndFollowUpTasks(ExpandWorkTaskEvent @event)
        {
            Mxp.Dispatcher.Invoke(() =>
            {
                if (!IsRefreshing && !BusyCompletingTasks())
                {
                    var taskItemViewModel = @event.Args.WorkTaskItemViewModel;
                    var newTasks = new ObservableCollection<TaskItemViewModel>(Tasks);

                    if (taskItemViewModel.WorkTask is null && taskItemViewModel.TaskAsset != null)
                        ToggleAssetGrouping(@event.Args, taskItemViewModel, newTasks);
                    else
                        ToggleMainTaskGrouping(@event.Args, taskItemViewModel, newTasks);

                    Tasks = newTasks;
                }
            });
        }

        /// <summary>
        /// Clearing every activation flag brings back the full filtered list, and also sends
        /// "complete all" back to tasks without asset barcodes.
        /// </summary>
        private void UndoScanToActivateAsync()
        {
            _workTasksData.ForEach(x => x.IsActivated = false);
            OnPropertyChanged(nameof(HasAtLeastOneActivated), false);
            FilterTasks(ListSettings.TasksFilter);
        }

        /// <summary>
        /// In multiple selection mode a tap toggles selection, for main and sub tasks only.
        /// Otherwise it opens the task, passing the full task list along with the work order.
        /// </summary>
        private async Task ViewTaskAsync(TaskItemViewModel selectedItem)
        {
            if (selectedItem.WorkTask == null) return;

            if (SelectionState == SelectionState.Multiple)
            {
                if (!(selectedItem.WorkTask.IsMainTask || selectedItem.WorkTask.IsSubTask))
                {
                    await ShowToastAsync(AppResources.MessageSelectMainTaskOrSubTask);
                    return;
                }

                ToggleSelection(selectedItem);

                OnPropertyChanged(nameof(ShowGroupCountsBar), false);
            }
            else
            {
                Mxp.App.NavigationService().ShowTask(WorkOrder, selectedItem.WorkTask.Id.Value, _workTasksData);
            }
        }

        /// <summary>
        /// Ignored while completing. Only records whose ParentId is this work order are applied. A
        /// known task is replaced by its new version, which keeps the old activation flag and is
        /// appended at the end; FilterTasks re-sorts the list anyway. An unknown task is added. The
        /// error view stays on if it was on, and the selection is reapplied to the rebuilt rows.
        /// </summary>
        private void WorkTaskUpdated(WorkTasksUpdatedEvent @event)
        {
            Mxp.Dispatcher.Invoke(() =>
            {
                if (BusyCompletingTasks() == false)
                {
                    var workTasks = @event.Args.Records == null
                        ? new List<WorkTask>()
                        : @event.Args.Records.Where(x => x.ParentId == WorkOrderId).ToList();

                    if (workTasks.Count > 0)
                    {
                        foreach (var updatedWorkTask in workTasks)
                        {
                            var task = _workTasksData.FirstOrDefault(x => x.Id == updatedWorkTask.Id);
                            if (task == null)
                            {
                                _workTasksData.Add(updatedWorkTask);
                            }
                            else
                            {
                                updatedWorkTask.IsActivated = task.IsActivated;
                                _workTasksData.Remove(task);
                                _workTasksData.Add(updatedWorkTask);
                            }
                        }

                        OnPropertyChanged(nameof(HasAtLeastOneActivated), false);
                        FilterTasks(ListFilteredByErrors ? TasksFilter.Errors : ListSettings.TasksFilter);
                        ApplySelectionState(Tasks);
                    }
                }
            });
        }
    }
}
