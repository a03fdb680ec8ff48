/*
 * Keeps a work order list for the active connection in step with the offline store and with sync.
 * StartAsync loads the saved list settings and the grouping and sorting choice first, then fetches
 * the work orders into an unfiltered in-memory list. Every change goes through FilterWorkOrders,
 * which rebuilds the shown items, tag counts and error flags from that list: a tag choice, the
 * errors toggle, a sorting event, and the messenger events that update, delete or re-count errors
 * on work orders. List actions need exactly one selected work order, so each action captures the
 * order before HideContextMenu clears the selection. Handlers are attached in OnSubscribeEvents
 * and removed in OnUnsubscribeEvents.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Common;
using VelnoVel.Mobile.WorkManager.Converters;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Features;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.Sync;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    /// <summary>
    /// The work order list of the active connection ("WorkOrderCollection"): work orders come from
    /// the offline store and are narrowed by the status filter tag, the error filter and the search
    /// text, then grouped and sorted as chosen in the sorting and grouping settings. A long tap
    /// selects a work order for the list actions (feedback, spares, undo changes, change log).
    /// Sync is started, forced and cancelled from here.
    /// </summary>
    public class WorkOrderCollectionViewModel : MxpListViewModel, IWorkOrderCollectionViewModel
    {
        /// <summary>
        /// The command services are only used by the undo and change-log actions.
        /// </summary>
        private readonly IBuildOfflineChangesSummaryCommand _buildOfflineChangesSummaryCommand;
        private readonly ICreateChangelogMessageCommand _createChangelogMessageCommand;
        private readonly IFetchOfflineChangesCommand _fetchOfflineChangesCommand;
        /// <summary>
        /// The source of the work orders, the list settings, the grouping and sorting choice and
        /// the error counts.
        /// </summary>
        private readonly IOfflineStore _offlineStore;
        /// <summary>
        /// Runs the sync and reports IsSyncing. Its PropertyChanged event feeds IsBusy.
        /// </summary>
        private readonly ISyncMonitor _syncMonitor;
        private readonly IUndoOfflineChangesCommand _undoOfflineChangesCommand;

        /// <summary>
        /// These four tags are kept so FilterWorkOrders can set their counts and
        /// LoadListSettingsAsync can pick one by the stored flags.
        /// </summary>
        private readonly FilterTag _viewAllFilter;
        private readonly FilterTag _viewCompletedFilter;
        private readonly FilterTag _viewNotStartedFilter;
        private readonly FilterTag _viewStartedFilter;

        /// <summary>
        /// Changing this through the property also sets the base list's SelectionState, so it
        /// should not be assigned directly.
        /// </summary>
        private WorkOrderContextMenu _contextMenu;
        private bool _countsVisible = true;
        private bool _hasErrors;
        private bool _hasListErrors;
        private bool _isBusy;
        private bool _isRefreshing;
        /// <summary>
        /// The grouping and sorting choice stays null until LoadListSettingsAsync or a sorting
        /// event sets it. Order treats null as no grouping and importance, ascending.
        /// </summary>
        private ListGroupingColumn _listGroupingColumn;
        private WorkOrdersListSettings _listSettings;
        private ListSortingColumn _listSortingColumn;
        private ListSortOrder _listSortOrder;
        private WorkOrderItemViewModel _selectedWorkOrder;
        /// <summary>
        /// The messenger tokens are created in OnSubscribeEvents and disposed in
        /// OnUnsubscribeEvents, which expects them to be set.
        /// </summary>
        private MvxSubscriptionToken _sortingGroupingChangedToken;
        private MvxSubscriptionToken _stateUpdatedToken;
        private MvxSubscriptionToken _syncDataDeletedToken;
        /// <summary>
        /// All work orders of the active connection, before any filter. WorkOrders is always
        /// rebuilt from this list and never edited in place.
        /// </summary>
        private List<WorkOrder> _workOrdersData = new List<WorkOrder>();
        private ObservableCollection<WorkOrderItemViewModel> _workOrders;
        private MvxSubscriptionToken _workOrderErrorsUpdatedToken;
        private MvxSubscriptionToken _workOrdersDeletedToken;
        private MvxSubscriptionToken _workOrdersUpdatedToken;

        /// <summary>
        /// The constructor only wires commands and tags. Settings and data are loaded later by
        /// StartAsync.
        /// </summary>
        public WorkOrderCollectionViewModel(
            IOfflineStore offlineStore,
            ISyncMonitor syncMonitor,
            IFetchOfflineChangesCommand fetchOfflineChangesCommand,
            IBuildOfflineChangesSummaryCommand buildOfflineChangesSummaryCommand,
            IUndoOfflineChangesCommand undoOfflineChangesCommand,
            ICreateChangelogMessageCommand createChangelogMessageCommand)
        {
            Check.ArgumentNotNull(offlineStore, nameof(offlineStore));

            _offlineStore = offlineStore;
            _syncMonitor = syncMonitor;
            _fetchOfflineChangesCommand = fetchOfflineChangesCommand;
            _buildOfflineChangesSummaryCommand = buildOfflineChangesSummaryCommand;
            _undoOfflineChangesCommand = undoOfflineChangesCommand;
            _createChangelogMessageCommand = createChangelogMessageCommand;

            // These are placeholder settings until LoadListSettingsAsync replaces them with the
            // stored ones for the connection.
            ListSettings = new WorkOrdersListSettings();
            WorkOrders = new ObservableCollection<WorkOrderItemViewModel>();

            FilterWorkOrdersCommand = new MvxCommand(FilterWorkOrders);
            FilterListByErrorsCommand = new MvxCommand(FilterListByErrors);
            // The select command goes through FilterTags rather than calling FilterByStatusAsync,
            // so the tag collection's own selection state stays in step.
            SelectFilterTagCommand = new MvxCommand<FilterTag>(tag => FilterTags.SelectTag(tag));
            RefreshWorkOrdersCommand = new MvxAsyncCommand(RefreshWorkOrdersAsync);
            ForceSyncCommand = new MvxAsyncCommand(() => StartSyncAsync(true));
            CancelSyncCommand = new MvxAsyncCommand(CancelSyncAsync);
            SelectWorkOrderCommand = new MvxCommand<WorkOrderItemViewModel>(SelectWorkOrder);
            ViewWorkOrderDetailsCommand = new MvxCommand<WorkOrderItemViewModel>(ViewWorkOrderDetails);
            ShowWorkOrderListActionsCommand = new MvxCommand<WorkOrder>(ShowWorkOrderListActions);
            HideContextMenuCommand = new MvxCommand(HideContextMenu);
            GiveWorkOrderFeedbackCommand = new MvxAsyncCommand(GiveWorkOrderFeedbackAsync);
            ShowSparesCommand = new MvxAsyncCommand(ShowSparesAsync);
            ProcessUndoOfflineChangesCommand = new MvxAsyncCommand(ProcessUndoOfflineChangesAsync);
            ShowChangeLogCommand = new MvxAsyncCommand(ShowChangeLogAsync);
            ShowErrorsCommand = new MvxAsyncCommand(ShowErrorsAsync);
            ShowWorkOrderCreateCommand = new MvxCommand(ShowWorkOrderCreate);
            ShowGroupingAndSortingSettingsViewCommand = new MvxCommand(
                () => Mxp.App.NavigationService().ShowGroupingAndSortingSettings(ListType.WorkOrders));

            // Tag ids follow WorkListFilterTag; selecting a tag runs its command, which sets the
            // status filters of the list settings.
            FilterTags = new WorkListFilterTags();
            FilterTags.Add(_viewAllFilter = CreateFilterTag(WorkListFilterTag.All, AppResources.LabelAll));
            FilterTags.Add(_viewNotStartedFilter = CreateFilterTag(WorkListFilterTag.NotStarted, AppResources.LabelNotStarted));
            FilterTags.Add(_viewStartedFilter = CreateFilterTag(WorkListFilterTag.Started, AppResources.LabelStarted));
            FilterTags.Add(_viewCompletedFilter = CreateFilterTag(WorkListFilterTag.Completed, AppResources.LabelCompleted));
        }

        #region Properties

        /// <summary>
        /// This is the list-actions menu state of the view.
        /// </summary>
        public WorkOrderContextMenu ContextMenu
        {
            get => _contextMenu;
            private set
            {
                // The presentation hint is sent only when the value really changes. SelectionState
                // is set on every assignment: it becomes multi-select while the list actions are
                // shown and none otherwise.
                if (SetProperty(ref _contextMenu, value))
                {
                    // SelectedWorkOrder may be null here, for example when hiding, so the hint
                    // then carries no work order.
                    ChangePresentation(new WorkOrderContextMenuHint(this, _contextMenu) { WorkOrder = SelectedWorkOrder?.WorkOrder });
                }

                SelectionState = value == WorkOrderContextMenu.ShowWorkOrderListActions ? SelectionState.Multiple : SelectionState.None;
            }
        }

        public bool CountsVisible
        {
            get => _countsVisible;
            set => SetProperty(ref _countsVisible, value);
        }

        public WorkListFilterTags FilterTags { get; }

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

        /// <summary>
        /// This has no setter. RefreshIsBusy recomputes it from IsSyncing and IsRefreshing and
        /// raises the change.
        /// </summary>
        public bool IsBusy => _isBusy;

        public bool IsLaunchCreateWorkOrderShortcut { get; set; }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                // RefreshIsBusy is called only when the flag really flips, so repeated assignments
                // of the same value raise nothing.
                if (SetProperty(ref _isRefreshing, value))
                {
                    RefreshIsBusy();
                }
            }
        }

        /// <summary>
        /// This is read live from the monitor. OnSyncMonitorPropertyChanged raises the change for
        /// bindings.
        /// </summary>
        public bool IsSyncing => _syncMonitor.IsSyncing;

        /// <summary>
        /// Bindings are told of changes only by FilterListByErrors. The reset inside
        /// FilterWorkOrders does not raise this name.
        /// </summary>
        public bool ListFilteredByErrors => ListSettings.FilterByErrors;

        public WorkOrdersListSettings ListSettings
        {
            get => _listSettings;
            private set => SetProperty(ref _listSettings, value);
        }

        public WorkOrderItemViewModel SelectedWorkOrder
        {
            get => _selectedWorkOrder;
            private set => SetProperty(ref _selectedWorkOrder, value);
        }

        /// <summary>
        /// True while the user's pull-to-refresh is running.
        /// </summary>
        public bool UserRefresh { get; set; }

        public ObservableCollection<WorkOrderItemViewModel> WorkOrders
        {
            get => _workOrders;
            set => SetProperty(ref _workOrders, value);
        }

        /// <summary>
        /// This returns null when the app state has no active connection. Most callers use Id.Value
        /// without a check.
        /// </summary>
        private UserProfileConnection ActiveConnection => Mxp.App.State().ActiveUserProfileConnection;

        #endregion

        #region Commands

        public IMvxAsyncCommand CancelSyncCommand { get; set; }
        public IMvxCommand FilterListByErrorsCommand { get; }
        public IMvxCommand FilterWorkOrdersCommand { get; set; }
        public IMvxAsyncCommand ForceSyncCommand { get; set; }
        public IMvxAsyncCommand GiveWorkOrderFeedbackCommand { get; set; }
        public IMvxCommand HideContextMenuCommand { get; set; }
        public IMvxAsyncCommand ProcessUndoOfflineChangesCommand { get; set; }
        public IMvxAsyncCommand RefreshWorkOrdersCommand { get; set; }
        public IMvxCommand<FilterTag> SelectFilterTagCommand { get; set; }
        public IMvxCommand<WorkOrderItemViewModel> SelectWorkOrderCommand { get; set; }
        public IMvxAsyncCommand ShowChangeLogCommand { get; set; }
        public IMvxAsyncCommand ShowErrorsCommand { get; }
        public IMvxCommand ShowGroupingAndSortingSettingsViewCommand { get; set; }
        public IMvxAsyncCommand ShowSparesCommand { get; set; }
        public IMvxCommand ShowWorkOrderCreateCommand { get; set; }
        public IMvxCommand<WorkOrder> ShowWorkOrderListActionsCommand { get; set; }
        public IMvxCommand<WorkOrderItemViewModel> ViewWorkOrderDetailsCommand { get; set; }

        #endregion

        #region Life cycle

        /// <summary>
        /// The shortcut flag comes from the launch parameters and defaults to false. It is consumed
        /// by TryLaunchCreateWorkOrderShortcut.
        /// </summary>
        public override void Initialise(IMxpBundle parameters)
        {
            base.Initialise(parameters);

            IsLaunchCreateWorkOrderShortcut = parameters.Read("CreateWorkOrderShorcut", false);
        }

        public override void LoadState(IMxpBundle state)
        {
            base.LoadState(state);

            // When the saved bundle has no settings, or holds null, the current settings are kept.
            // The search text and the errors filter restored here survive LoadListSettingsAsync,
            // which copies them onto the stored settings.
            ListSettings = state.Read("ListSettings", ListSettings) ?? ListSettings;
            IsLaunchCreateWorkOrderShortcut = state.Read("IsLaunchCreateWorkOrderShortcut", false);
        }

        public override void SaveState(IMxpBundle state)
        {
            base.SaveState(state);

            state.Write("ListSettings", ListSettings);
            state.Write("IsLaunchCreateWorkOrderShortcut", IsLaunchCreateWorkOrderShortcut);
        }

        /// <summary>
        /// The order matters. Settings must be loaded before the fetch, because FilterWorkOrders
        /// applies them to the fetched orders. RefreshIsBusy then picks up a sync that may already
        /// be running.
        /// </summary>
        public override async Task StartAsync()
        {
            await base.StartAsync();

            await LoadListSettingsAsync();
            await FetchWorkOrdersAsync();
            RefreshIsBusy();

            // A normal sync when the list opens (the first one after log-on fills it); the monitor checks the connection itself.
            _ = _syncMonitor.ExecuteSyncAsync(new SyncOptions());
        }

        /// <summary>
        /// Each handler is marshalled to the main thread, so the in-memory list and WorkOrders are
        /// only touched there.
        /// </summary>
        protected override void OnSubscribeEvents()
        {
            base.OnSubscribeEvents();

            _workOrdersUpdatedToken = Mxp.Messenger.SubscribeOnMainThread<WorkOrdersUpdatedEvent>(OnWorkOrdersUpdated);
            _workOrdersDeletedToken = Mxp.Messenger.SubscribeOnMainThread<WorkOrdersDeletedEvent>(OnWorkOrdersDeleted);
            _workOrderErrorsUpdatedToken = Mxp.Messenger.SubscribeOnMainThread<WorkOrderErrorsUpdatedEvent>(OnWorkOrderErrorsUpdated);
            _sortingGroupingChangedToken = Mxp.Messenger.SubscribeOnMainThread<SortingGroupingSelectionUpdatedEvent>(OnSortingGroupingChanged);
            // A state update and a deletion of sync data both go through the same reload path.
            _stateUpdatedToken = Mxp.Messenger.SubscribeOnMainThread<WorkManagerStateUpdatedEvent>(OnConnectionChanged);
            _syncDataDeletedToken = Mxp.Messenger.SubscribeOnMainThread<SyncDataDeletedEvent>(OnConnectionChanged);
            // This is a plain .NET event, not a messenger subscription, so it must be detached in
            // OnUnsubscribeEvents to let the monitor release this view model.
            _syncMonitor.PropertyChanged += OnSyncMonitorPropertyChanged;
        }

        protected override void OnUnsubscribeEvents()
        {
            base.OnUnsubscribeEvents();

            _workOrdersUpdatedToken.Dispose();
            _workOrdersDeletedToken.Dispose();
            _workOrderErrorsUpdatedToken.Dispose();
            _sortingGroupingChangedToken.Dispose();
            _stateUpdatedToken.Dispose();
            _syncDataDeletedToken.Dispose();
            _syncMonitor.PropertyChanged -= OnSyncMonitorPropertyChanged;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The change is raised on every call, even when the busy value is the same as before. For
        /// example, with a sync running and no refresh, IsBusy is true.
        /// </summary>
        public void RefreshIsBusy()
        {
            _isBusy = IsSyncing || IsRefreshing;
            OnPropertyChanged(nameof(IsBusy), true);
        }

        /// <summary>
        /// Opens the create wizard once, when the app was started from the create shortcut and
        /// the server allows creating work orders.
        /// </summary>
        public void TryLaunchCreateWorkOrderShortcut()
        {
            // The flag is cleared before navigating, so the wizard opens at most once for each
            // launch. It is cleared even when the feature check inside ShowWorkOrderCreate blocks
            // navigation.
            if (IsLaunchCreateWorkOrderShortcut)
            {
                IsLaunchCreateWorkOrderShortcut = false;
                ShowWorkOrderCreate();
            }
        }

        /// <summary>
        /// An empty or null field never matches. Otherwise this is a case-insensitive substring
        /// test in the current culture: "pump" matches "Main PUMP 2".
        /// </summary>
        private static bool ContainsText(string field, string searchText) =>
            !string.IsNullOrEmpty(field) && field.IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) >= 0;

        /// <summary>
        /// The three status helpers drive only the tag counts. MatchesStatusFilter does the real
        /// filtering, and it sends any status not named here to the signed-off flag.
        /// </summary>
        private static bool IsCompleted(WorkOrder workOrder) =>
            workOrder.MobileStatus == MobileStatus.AwaitingCompletion || workOrder.MobileStatus == MobileStatus.Completed;

        private static bool IsNotStarted(WorkOrder workOrder) =>
            workOrder.MobileStatus == MobileStatus.NotRead || workOrder.MobileStatus == MobileStatus.NotStarted;

        private static bool IsStarted(WorkOrder workOrder) =>
            workOrder.MobileStatus == MobileStatus.Started || workOrder.MobileStatus == MobileStatus.Paused;

        /// <summary>
        /// This only asks the monitor to cancel. It does not wait for the sync to stop.
        /// </summary>
        private Task CancelSyncAsync()
        {
            _syncMonitor.RequestSyncCancellation();
            return Task.CompletedTask;
        }

        private FilterTag CreateFilterTag(WorkListFilterTag filterTag, string displayName)
        {
            // The tag id is the numeric value of the enum. The command captures the enum value, so
            // each tag applies its own status set.
            return new FilterTag
            {
                Id = (int)filterTag,
                DisplayName = displayName,
                SelectCommand = new MvxAsyncCommand(() => FilterByStatusAsync(filterTag))
            };
        }

        private async Task FetchWorkOrdersAsync()
        {
            var connection = ActiveConnection;
            // With no connection, or one without an id, the old data is left untouched and nothing
            // is refiltered.
            if (connection?.Id == null)
            {
                return;
            }

            // A null result from the store becomes an empty list, so FilterWorkOrders can always
            // enumerate.
            _workOrdersData = await _offlineStore.WorkOrders.FetchWorkOrdersAsync(connection.Id.Value) ?? new List<WorkOrder>();
            FilterWorkOrders();
        }

        /// <summary>
        /// Shows the work orders the settings let through, in the chosen order, and keeps the
        /// selection of those still shown. Tag counts are taken over all work orders.
        /// </summary>
        private void FilterWorkOrders()
        {
            var searchText = ListSettings.SearchString;
            // The filters are lazy LINQ and only run when the collection is built below. So the
            // errors flag may still be changed before then.
            var filtered = _workOrdersData.Where(MatchesStatusFilter);

            // When no errors remain, the errors view is switched off (its bar is hidden then).
            if (!_workOrdersData.Any(x => x.ErrorCount > 0))
            {
                // This reset is written into ListSettings, so a later save or SaveState keeps it.
                ListSettings.FilterByErrors = false;
            }

            if (ListSettings.FilterByErrors)
            {
                filtered = filtered.Where(x => x.ErrorCount > 0);
            }

            if (!string.IsNullOrEmpty(searchText))
            {
                filtered = filtered.Where(x => ContainsText(x.Code, searchText) || ContainsText(x.Description, searchText) ||
                                               ContainsText(x.SiteDescription, searchText) || ContainsText(x.AssetCode, searchText) ||
                                               ContainsText(x.AssetDescription, searchText));
            }

            // Order applies grouping and sorting, then each order gets a fresh item view model.
            // Old item instances are not reused.
            var workOrders = new ObservableCollection<WorkOrderItemViewModel>(Order(filtered).Select(x => new WorkOrderItemViewModel(x)));
            // The selection is applied to the new items before they replace WorkOrders, and the
            // selected item is then re-read from the base list.
            ApplySelectionState(workOrders);
            WorkOrders = workOrders;
            SelectedWorkOrder = SelectedItem as WorkOrderItemViewModel;

            // If the selected order was filtered out, so nothing is selected, the list actions
            // menu is closed rather than left open with no target.
            if (SelectionCount == 0 && ContextMenu == WorkOrderContextMenu.ShowWorkOrderListActions)
            {
                ContextMenu = WorkOrderContextMenu.HideContextMenu;
            }

            // The counts use the unfiltered data. A tag therefore shows how many orders it would
            // list, whatever the search text or errors filter.
            _viewAllFilter.Count = _workOrdersData.Count;
            _viewNotStartedFilter.Count = _workOrdersData.Count(IsNotStarted);
            _viewStartedFilter.Count = _workOrdersData.Count(IsStarted);
            _viewCompletedFilter.Count = _workOrdersData.Count(IsCompleted);

            // Both flags come from all orders, not only the shown ones, so the errors bar stays
            // visible while the errors filter narrows the list.
            var hasErrors = _workOrdersData.Any(x => x.ErrorCount > 0);
            HasErrors = hasErrors;
            HasListErrors = hasErrors;
        }

        private async Task FilterByStatusAsync(WorkListFilterTag filterTag)
        {
            // Each tag turns on a fixed set of status flags. All turns on all five. Started turns
            // on both started and paused. Completed turns on both awaiting sign-off and signed
            // off. For example, Started gives false, true, true, false, false in the order set
            // here.
            ListSettings.FilterByMobileStatusNotStarted = filterTag == WorkListFilterTag.All || filterTag == WorkListFilterTag.NotStarted;
            ListSettings.FilterByMobileStatusWorkStarted = filterTag == WorkListFilterTag.All || filterTag == WorkListFilterTag.Started;
            ListSettings.FilterByMobileStatusWorkPaused = filterTag == WorkListFilterTag.All || filterTag == WorkListFilterTag.Started;
            ListSettings.FilterByMobileStatusAwaitingSignOff = filterTag == WorkListFilterTag.All || filterTag == WorkListFilterTag.Completed;
            ListSettings.FilterByMobileStatusSignedOff = filterTag == WorkListFilterTag.All || filterTag == WorkListFilterTag.Completed;

            // The list is refiltered before the save, so the view updates even if saving fails.
            FilterWorkOrders();

            // Settings with a connection id of 0 are still applied to the list but are not
            // persisted. A failed save is shown to the user as an error alert.
            if (ListSettings.UserProfileConnectionId != 0)
            {
                var results = await _offlineStore.WorkOrders.SaveWorkOrderListSettingsAsync(ListSettings);
                if (!results.IsValid())
                {
                    await ShowAlertAsync(results.ToString(), AlertSeverity.Error);
                }
            }
        }

        private void FilterListByErrors()
        {
            // This toggles the filter, then raises ListFilteredByErrors by hand because that
            // property only mirrors the settings.
            ListSettings.FilterByErrors = !ListSettings.FilterByErrors;
            OnPropertyChanged(nameof(ListFilteredByErrors));
            FilterWorkOrders();
        }

        /// <summary>
        /// Opens the selected work order on its feedback tab.
        /// </summary>
        private async Task GiveWorkOrderFeedbackAsync()
        {
            // When the base check returns true, the action stops here.
            if (await AlertSingleSelectionRequiredAsync())
            {
                return;
            }

            // The order is taken before HideContextMenu clears SelectedWorkOrder, which would
            // otherwise be null.
            var workOrder = SelectedWorkOrder.WorkOrder;
            // The tab is found by its key in the profile's elements. When the profile or element
            // is missing, the sequence falls back to 0.
            var feedbackTab = Mxp.App.State().WorkManagerProfile?.Elements.FirstOrDefault(x => x.Id == WorkManagerUserInterfaceKeys.WorkOrderFeedbackTab);
            HideContextMenu();
            Mxp.App.NavigationService().ShowWorkOrder(workOrder.Id.Value, feedbackTab?.Sequence ?? 0);
        }

        /// <summary>
        /// Clearing the selection first means the hint sent by the ContextMenu setter carries no
        /// work order.
        /// </summary>
        private void HideContextMenu()
        {
            DeselectAll();
            SelectedWorkOrder = null;
            ContextMenu = WorkOrderContextMenu.HideContextMenu;
        }

        /// <summary>
        /// The tag that matches the stored status filters is selected; any other mix shows all.
        /// </summary>
        private async Task LoadListSettingsAsync()
        {
            // This needs an active connection with an id. The callers run it only after log-on or
            // a connection change.
            var connectionId = ActiveConnection.Id.Value;
            // One notification gathers failures from all four store reads, so the user sees a
            // single alert at the end.
            var results = new Notification();

            var storedSettings = await _offlineStore.WorkOrders.FetchWorkOrderListSettingsAsync(connectionId, results) ?? new WorkOrdersListSettings(connectionId);
            // These three values live only in memory and would be lost when the stored settings
            // replace the current ones, so they are copied across first.
            storedSettings.SearchString = ListSettings.SearchString;
            storedSettings.SearchOpen = ListSettings.SearchOpen;
            storedSettings.FilterByErrors = ListSettings.FilterByErrors;
            ListSettings = storedSettings;

            // The grouping, sorting column and sort order may come back null, and Order falls back
            // to its defaults.
            _listGroupingColumn = await _offlineStore.Settings.FetchListGroupingColumnAsync(connectionId, ListType.WorkOrders, results);
            _listSortingColumn = await _offlineStore.Settings.FetchListSortingColumnAsync(connectionId, ListType.WorkOrders, results);
            _listSortOrder = await _offlineStore.Settings.FetchListSortOrderAsync(connectionId, ListType.WorkOrders, results);

            if (!results.IsValid())
            {
                await ShowAlertAsync(results.ToString(), AlertSeverity.Error);
            }

            // Only the not-started, work-started and signed-off flags are tested. With the flags
            // Started writes (false, true, true, false, false), the Started tag is chosen. A mix
            // such as not-started plus signed-off falls through to All.
            var tag = ListSettings.FilterByMobileStatusNotStarted && !ListSettings.FilterByMobileStatusWorkStarted && !ListSettings.FilterByMobileStatusSignedOff
                ? _viewNotStartedFilter
                : !ListSettings.FilterByMobileStatusNotStarted && ListSettings.FilterByMobileStatusWorkStarted && !ListSettings.FilterByMobileStatusSignedOff
                    ? _viewStartedFilter
                    : !ListSettings.FilterByMobileStatusNotStarted && !ListSettings.FilterByMobileStatusWorkStarted && ListSettings.FilterByMobileStatusSignedOff
                        ? _viewCompletedFilter
                        : _viewAllFilter;
            FilterTags.SelectTag(tag);
        }

        private bool MatchesStatusFilter(WorkOrder workOrder)
        {
            // NotRead and NotStarted share one flag. Every status not listed falls to the
            // signed-off flag.
            switch (workOrder.MobileStatus)
            {
                case MobileStatus.NotRead:
                case MobileStatus.NotStarted:
                    return ListSettings.FilterByMobileStatusNotStarted;
                case MobileStatus.Started:
                    return ListSettings.FilterByMobileStatusWorkStarted;
                case MobileStatus.Paused:
                    return ListSettings.FilterByMobileStatusWorkPaused;
                case MobileStatus.AwaitingCompletion:
                    return ListSettings.FilterByMobileStatusAwaitingSignOff;
                default:
                    return ListSettings.FilterByMobileStatusSignedOff;
            }
        }

        /// <summary>
        /// The method is async void because it is a messenger callback. The menu is closed first so
        /// no selection points at an order of the previous connection. Settings are then loaded
        /// before the fetch, as in StartAsync.
        /// </summary>
        private async void OnConnectionChanged(MvxMessage @event)
        {
            HideContextMenu();
            await LoadListSettingsAsync();
            await FetchWorkOrdersAsync();
        }

        private void OnSortingGroupingChanged(SortingGroupingSelectionUpdatedEvent @event)
        {
            // Events for other list types are ignored. The new choice is used at once, without a
            // reload from the store.
            if (@event.Args.ListType == ListType.WorkOrders)
            {
                _listGroupingColumn = @event.Args.ListGroupingColumn;
                _listSortingColumn = @event.Args.ListSortingColumn;
                _listSortOrder = @event.Args.ListSortOrder;
                FilterWorkOrders();
            }
        }

        private void OnSyncMonitorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsSyncing changes matter here. Other monitor properties are ignored.
            if (e.PropertyName == nameof(ISyncMonitor.IsSyncing))
            {
                OnPropertyChanged(nameof(IsSyncing), true);
                RefreshIsBusy();
            }
        }

        /// <summary>
        /// The method is async void because it is a messenger callback. It re-counts the errors
        /// from the store rather than trusting the event.
        /// </summary>
        private async void OnWorkOrderErrorsUpdated(WorkOrderErrorsUpdatedEvent @event)
        {
            var results = new Notification();
            var errorCounts = await _offlineStore.Errors.FetchWorkOrderErrorCounts(ActiveConnection.Id.Value, results);
            // If the fetch fails, the old counts stay and the list is not refiltered.
            if (results.IsValid())
            {
                foreach (var workOrder in _workOrdersData)
                {
                    // Orders missing from the result get 0, so errors that were cleared disappear.
                    // The lookup is linear per order.
                    workOrder.ErrorCount = errorCounts.FirstOrDefault(x => x.WorkOrderId == workOrder.Id)?.ErrorCount ?? 0;
                }

                FilterWorkOrders();
            }
        }

        private void OnWorkOrdersDeleted(WorkOrdersDeletedEvent @event)
        {
            var deletedIds = @event.Args.Records;
            // RemoveAll returns how many orders were removed. The list is refiltered only when at
            // least one listed order was deleted.
            if (_workOrdersData.RemoveAll(x => deletedIds.Contains(x.Id.Value)) > 0)
            {
                FilterWorkOrders();
            }
        }

        /// <summary>
        /// Updated orders replace the listed ones with the same id; new orders of the active
        /// connection are added.
        /// </summary>
        private void OnWorkOrdersUpdated(WorkOrdersUpdatedEvent @event)
        {
            var connectionId = ActiveConnection?.Id;
            // Records of other connections are skipped. With no active connection the id is null.
            foreach (var workOrder in @event.Args.Records.Where(x => x.UserProfileConnectionId == connectionId))
            {
                // The match is by id. An existing entry is replaced by the new instance, so its
                // earlier ErrorCount is replaced by whatever the record carries.
                var index = _workOrdersData.FindIndex(x => x.Id == workOrder.Id);
                if (index >= 0)
                {
                    _workOrdersData[index] = workOrder;
                }
                else
                {
                    _workOrdersData.Add(workOrder);
                }
            }

            // The list is refiltered even when no record matched.
            FilterWorkOrders();
        }

        /// <summary>
        /// Grouping by asset keeps the orders of one asset together; within that the sorting
        /// column (importance or complete-by date) orders them, in the chosen direction.
        /// </summary>
        private IEnumerable<WorkOrder> Order(IEnumerable<WorkOrder> workOrders)
        {
            // Until a sorting column is saved the list sorts ascending, as the sorting dialog shows.
            var descending = _listSortingColumn != null && _listSortOrder == ListSortOrder.Descending;
            // Only the column name "Asset" groups. Any other grouping column, or none, leaves the
            // list ungrouped.
            var groupByAsset = _listGroupingColumn?.ColumnName == "Asset";
            var sortColumn = _listSortingColumn?.ColumnName ?? "Importance";

            // For grouping, the key is the asset code, else the free text, else the barcode.
            // Without grouping, a constant key is used so that the ThenBy chain below can be built
            // on one sequence.
            var ordered = groupByAsset
                ? workOrders.OrderBy(x => x.AssetCode ?? x.AssetLookupFreeText ?? x.AssetBarcode, StringComparer.CurrentCultureIgnoreCase)
                : workOrders.OrderBy(x => 0);

            if (sortColumn == "CompleteBy")
            {
                // Orders without a complete-by date come last either way.
                ordered = ordered.ThenBy(x => x.CompleteBy.HasValue ? 0 : 1);
                // The has-date key is always ascending, so in both directions the dated orders
                // come before the undated ones. For example, dates 5 May, none, 1 May sort as 1
                // May, 5 May, none ascending, and as 5 May, 1 May, none descending.
                ordered = descending ? ordered.ThenByDescending(x => x.CompleteBy) : ordered.ThenBy(x => x.CompleteBy);
            }
            else
            {
                // This works the same way for importance. Weights 3, none, 1 give 1, 3, none
                // ascending and 3, 1, none descending. Ties are broken by the importance code in
                // the same direction.
                ordered = ordered.ThenBy(x => x.ImportanceWeight.HasValue ? 0 : 1);
                ordered = descending
                    ? ordered.ThenByDescending(x => x.ImportanceWeight).ThenByDescending(x => x.ImportanceCode, StringComparer.CurrentCultureIgnoreCase)
                    : ordered.ThenBy(x => x.ImportanceWeight).ThenBy(x => x.ImportanceCode, StringComparer.CurrentCultureIgnoreCase);
            }

            // The order code is the final tie-break and is always ascending.
            return ordered.ThenBy(x => x.Code, StringComparer.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Lists what would be undone for the selected work order and undoes it once the user
        /// agrees; an order created on the device is deleted with its changes.
        /// </summary>
        private async Task ProcessUndoOfflineChangesAsync()
        {
            if (await AlertSingleSelectionRequiredAsync())
            {
                return;
            }

            // The check is made before any store access, so the changes are not read or undone
            // while a sync runs.
            if (_syncMonitor.IsSyncing)
            {
                await ShowToastAsync(AppResources.MessageSyncInProgress);
                return;
            }

            var workOrder = SelectedWorkOrder.WorkOrder;
            // An order without a server id was created on this device, so undoing it removes the
            // order itself. The title says so.
            var workOrderWillBeDeleted = workOrder.ServerId == null;
            var title = workOrderWillBeDeleted ? AppResources.ButtonDeleteOfflineWorkOrder : AppResources.ButtonUndoWorkOrderOfflineChanges;
            var changes = await _fetchOfflineChangesCommand.ExecuteAsync(new FetchOfflineChangesCommandContext(workOrder.Id.Value));
            var summary = _buildOfflineChangesSummaryCommand.Execute(new BuildOfflineChangesSummaryCommandContext(changes, workOrderWillBeDeleted));

            // With nothing to undo, the summary is only shown, with no confirmation and no store
            // change.
            if (changes.Count == 0)
            {
                await ShowAlertAsync(summary, title);
                return;
            }

            if (await ShowConfirmationAsync(summary, title) == ConfirmationButtonResult.Yes)
            {
                // The selection is cleared before the undo. The order captured above keeps its
                // ids.
                HideContextMenu();
                var result = await _undoOfflineChangesCommand.ExecuteAsync(new UndoOfflineChangesCommandContext(workOrder.UserProfileConnectionId, workOrder.Id.Value));
                if (!result.Notification.IsValid())
                {
                    await ShowAlertAsync(result.Notification.ToString(), AlertSeverity.Error);
                }

                // The list is reloaded whether or not the undo succeeded.
                await FetchWorkOrdersAsync();
            }
        }

        /// <summary>
        /// Reloads the list from the device and asks for a sync; the synced changes arrive later
        /// through the update events.
        /// </summary>
        private async Task RefreshWorkOrdersAsync()
        {
            // This guard makes a second pull-to-refresh a no-op while one is running.
            if (IsRefreshing)
            {
                return;
            }

            // Setting IsRefreshing raises IsBusy. The finally block clears both flags even if the
            // fetch or the network check throws.
            IsRefreshing = true;
            UserRefresh = true;
            try
            {
                await FetchWorkOrdersAsync();
                // This is a normal sync, not a forced one.
                await StartSyncAsync(false);
            }
            finally
            {
                UserRefresh = false;
                IsRefreshing = false;
            }
        }

        private void SelectWorkOrder(WorkOrderItemViewModel item)
        {
            // The tap toggles the item, so tapping the only selected order clears the selection
            // and closes the menu.
            ToggleSelection(item);
            SelectedWorkOrder = SelectedItem as WorkOrderItemViewModel;
            ContextMenu = SelectionCount > 0 ? WorkOrderContextMenu.ShowWorkOrderListActions : WorkOrderContextMenu.HideContextMenu;
        }

        private async Task ShowChangeLogAsync()
        {
            if (await AlertSingleSelectionRequiredAsync())
            {
                return;
            }

            // The change log is built for the selected order. When it has no changes, a fixed
            // message is shown instead.
            var result = await _createChangelogMessageCommand.ExecuteAsync(SelectedWorkOrder.WorkOrder);
            if (!result.Notification.IsValid())
            {
                await ShowAlertAsync(result.Notification.ToString(), AlertSeverity.Error);
            }
            else
            {
                await ShowAlertAsync(result.ChangeCount > 0 ? result.Message : AppResources.NoOfflineChanges, AppResources.ViewOfflineChanges);
            }
        }

        private Task ShowErrorsAsync()
        {
            // This needs an active connection. It opens the general errors of that connection, not
            // only those of one order.
            Mxp.App.NavigationService().ShowAllErrors(ActiveConnection.Id.Value, ErrorClassification.General);
            return Task.CompletedTask;
        }

        private async Task ShowSparesAsync()
        {
            if (await AlertSingleSelectionRequiredAsync())
            {
                return;
            }

            // The order is captured before HideContextMenu clears the selection.
            var workOrder = SelectedWorkOrder.WorkOrder;
            HideContextMenu();
            Mxp.App.NavigationService().ShowSpares(workOrder);
        }

        private void ShowWorkOrderCreate()
        {
            if (Mxp.App.Features.CanCreateWorkOrder())
            {
                Mxp.App.NavigationService().ShowCreateWorkOrderWizard();
            }
        }

        private void ShowWorkOrderListActions(WorkOrder workOrder)
        {
            // The order is looked up by id among the shown items only. An order that is filtered
            // out, or a null argument that matches nothing, does nothing.
            var item = WorkOrders.FirstOrDefault(x => x.WorkOrder.Id == workOrder?.Id);
            if (item != null)
            {
                // The other selections are cleared first, so the long-tapped order ends up as the
                // only selection and the menu opens for it.
                DeselectAll();
                SelectWorkOrder(item);
            }
        }

        /// <summary>
        /// A sync is asked for only when the server can be reached and none is running; the
        /// network check tells the user why not.
        /// </summary>
        private async Task StartSyncAsync(bool force)
        {
            if (_syncMonitor.IsSyncing)
            {
                await ShowToastAsync(AppResources.MessageSyncInProgress);
                return;
            }

            // The network check runs for the active connection and its second argument is true.
            // Only a Connected result starts the sync.
            var operation = new WorkManagerOperation(ActiveConnection.ToWorkManagerContext());
            if (await Mxp.App.NetworkUtilities().CanConnectAsync(operation, true) == NetworkState.Connected)
            {
                // The sync is not awaited. IsSyncing changes reach this view through the monitor's
                // PropertyChanged event.
                _ = _syncMonitor.ExecuteSyncAsync(new SyncOptions(force));
            }
        }

        /// <summary>
        /// While the list actions are shown a tap selects; otherwise it opens the work order.
        /// </summary>
        private void ViewWorkOrderDetails(WorkOrderItemViewModel item)
        {
            // In list actions mode a tap toggles the selection instead of opening. Taps add to the
            // selection, since the list is then in multi-select mode.
            if (ContextMenu == WorkOrderContextMenu.ShowWorkOrderListActions)
            {
                SelectWorkOrder(item);
            }
            else
            {
                Mxp.App.NavigationService().ShowWorkOrder(item.WorkOrder.Id.Value);
            }
        }

        #endregion
    }
}
