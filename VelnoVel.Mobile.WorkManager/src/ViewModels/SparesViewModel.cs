/*
 * Backs a screen that lists the spare items of a work order, or of one of its tasks when a task id
 * is given, and lets the user filter, search, select, approve and issue them. StartAsync loads
 * system options, the work order and the spares from the offline store, and needs the work order
 * id to have been set by Initialise or LoadState first. Fetched spares are kept in _sparesData.
 * CalculateCounts turns them into per-tag counts, and FilterSpares turns them into the Spares
 * rows, with header rows for stock and non-stock groups. Approve and issue hand the selected ids
 * to background tasks whose completion events trigger a refetch. Messenger events about changed
 * spares or errors keep the list current until Dispose unsubscribes.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Hints;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.Tasks;
using static VelnoVel.Mobile.Core.Mxp;
using Mxp = VelnoVel.Mobile.Core.Mxp;

#endregion

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class SparesViewModel : MxpListViewModel, ISparesViewModel
    {
        /// <summary>
        /// Approve state lives only while a run is in progress: ApproveSpares(List&lt;int&gt;) sets
        /// the task, spinner and token, and OnCompleteApproveAllSparesCompleted releases them.
        /// </summary>
        private IApplicationBackgroundTask<ApproveTaskSparesBackgroundTaskContext> _approveAllBackgroundTask;
        private IMxpViewProgressUpdate _approveAllSpinner;
        private MvxSubscriptionToken _approveAllToken;
        private bool _canApproveAll;
        private bool _canDoFeedback;
        private bool _canIssueAll;
        private TaskSparesContextMenu _contextMenu;
        private WorkTaskSpareFilter _filter;
        private IMvxCommand _filterListByErrorsCommand;
        private SparesListFilterTags _filterTags;
        private bool _hasErrors;
        private bool _hasListErrors;
        private bool _isRefreshing;
        /// <summary>
        /// Issue counterparts of the approve fields, set by
        /// IssueSpares(IReadOnlyCollection&lt;int&gt;) and released by
        /// OnCompleteIssueAllSparesCompleted.
        /// </summary>
        private IApplicationBackgroundTask<IssueTaskSparesBackgroundTaskContext> _issueAllBackgroundTask;
        private IMxpViewProgressUpdate _issueAllSpinner;
        private MvxSubscriptionToken _issueAllToken;
        private bool _listFilteredByErrors;

        private readonly IOfflineStore _offlineStore;
        /// <summary>
        /// Holds the filter that was active before FilterByErrors switched to the Errors filter, so
        /// the second toggle can restore it.
        /// </summary>
        private WorkTaskSpareFilter _previousFilter;
        private IMvxAsyncCommand _showErrorsCommand;
        private ObservableCollection<SpareItemViewModel> _spares;
        /// <summary>
        /// Unfiltered spares from the last valid fetch, minus those pending deletion. It starts as
        /// an empty list, so FilterSpares and OnWorkOrderErrorsUpdated can run before the first
        /// fetch.
        /// </summary>
        private List<WorkTaskSpare> _sparesData = new List<WorkTaskSpare>();
        private SystemOptions _systemOptions;
        /// <summary>
        /// References to the four tags are kept so that CalculateCounts can update each tag's count
        /// directly.
        /// </summary>
        private readonly FilterTag _viewAllFilter;
        private readonly FilterTag _viewNonStockFilter;
        private readonly FilterTag _viewOtherFilter;
        private readonly FilterTag _viewStockFilter;
        private WorkOrder _workOrder;
        private MvxSubscriptionToken _workOrderErrorsUpdatedToken;
        private int? _workOrderId;
        private int? _workTaskId;
        private MvxSubscriptionToken _workTaskSparesDeletedEventToken;
        private MvxSubscriptionToken _workTaskSparesUpdatedEventToken;

        public SparesViewModel(IOfflineStore offlineStore)
        {
            _offlineStore = offlineStore;
            ListSettings = new WorkOrderSparesListSettings();
            ViewSpareCommand = new MvxCommand<SpareItemViewModel>(ViewSpare);
            FilterListByErrorsCommand = new MvxCommand(FilterByErrors);
            SelectFilterTagCommand = new MvxCommand<FilterTag>(SelectFilterTag);
            ShowErrorsCommand = new MvxAsyncCommand(ShowErrorsAsync);
            // Refresh reads WorkTaskId at the time it runs. When that is null, the fetch goes by
            // work order id, which must then have a value.
            RefreshSparesCommand = new MvxAsyncCommand(() => { return FetchWorkTaskSparesAsync(_workOrderId, WorkTaskId); });
            ApproveSparesCommand = new MvxCommand(ApproveSpares);
            IssueSparesCommand = new MvxCommand(IssueSpares);
            ApproveAllSparesCommand = new MvxCommand(ApproveAllSpares);
            IssueAllSparesCommand = new MvxCommand(IssueAllSpares);
            // Whether a row can be selected does not depend on the row. It depends only on the
            // approve and issue flags from the system options.
            SelectSpareCommand = new MvxCommand<SpareItemViewModel>(SelectTaskSpare, spare => { return CanSelectTaskSpare(); });
            SelectAllCommand = new MvxCommand(SelectAll);
            DeselectAllCommand = new MvxCommand(DeselectAllLocal);
            FilterSparesCommand = new MvxCommand(FilterSpares);
            AddSpareCommand = new MvxCommand<int>(AddSpare);
            _filterTags = new SparesListFilterTags();
            _filterTags.Add(_viewAllFilter = new FilterTag
            {
                Id = 0,
                DisplayName = AppResources.LabelAll,
                SelectCommand = new MvxCommand(() => { FilterBy(WorkTaskSpareFilter.All); })
            });
            _filterTags.Add(_viewStockFilter = new FilterTag
            {
                Id = 1,
                DisplayName = AppResources.LabelStock,
                SelectCommand = new MvxCommand(() => { FilterBy(WorkTaskSpareFilter.Stock); })
            });
            _filterTags.Add(_viewNonStockFilter = new FilterTag
            {
                Id = 2,
                DisplayName = AppResources.LabelNonStock,
                SelectCommand = new MvxCommand(() => { FilterBy(WorkTaskSpareFilter.NonStock); })
            });
            _filterTags.Add(_viewOtherFilter = new FilterTag
            {
                Id = 3,
                DisplayName = AppResources.LabelOther,
                SelectCommand = new MvxCommand(() => { FilterBy(WorkTaskSpareFilter.Other); })
            });
            // This must come after the tags are added, because the Filter setter looks up
            // FilterTags[_filter] to select the matching tag.
            Filter = WorkTaskSpareFilter.All;
            // None is not Default, so the ContextMenu setter puts SelectionState into Multiple
            // until StartAsync switches the menu to Default.
            ContextMenu = TaskSparesContextMenu.None;
        }

        public IMvxCommand FilterListByErrorsCommand
        {
            get { return _filterListByErrorsCommand; }
            set { SetProperty(ref _filterListByErrorsCommand, value); }
        }

        public bool HasErrors
        {
            get { return _hasErrors; }
            set { SetProperty(ref _hasErrors, value); }
        }

        public bool HasListErrors
        {
            get { return _hasListErrors; }
            set { SetProperty(ref _hasListErrors, value); }
        }

        public bool ListFilteredByErrors
        {
            get { return _listFilteredByErrors; }
            set { SetProperty(ref _listFilteredByErrors, value); }
        }

        public IMvxAsyncCommand ShowErrorsCommand
        {
            get { return _showErrorsCommand; }
            set { SetProperty(ref _showErrorsCommand, value); }
        }

        #region Overrides of MxpListViewModel

        public override void Initialise(IMxpBundle parameters)
        {
            base.Initialise(parameters);
            // Both ids are nullable. StartAsync later calls _workOrderId.Value, so a bundle
            // without WorkOrderId makes start throw.
            _workOrderId = parameters.Read<int?>(@"WorkOrderId");
            WorkTaskId = parameters.Read<int?>(@"WorkTaskId");
        }

        public override void LoadState(IMxpBundle state)
        {
            base.LoadState(state);
            _workOrderId = state.Read<int?>(@"WorkOrderId");
            WorkTaskId = state.Read<int?>(@"WorkTaskId");
            // The keys match those written in SaveState. Missing entries fall back to All, no
            // feedback, and the Default menu. Setting Filter here also reselects its tag.
            Filter = state.Read(@"WorkTaskSpareFilter", WorkTaskSpareFilter.All);
            CanDoFeedback = state.Read(@"CanDoFeedback", false);
            ContextMenu = state.Read(@"ListContextMenu", TaskSparesContextMenu.Default);
        }

        public override void SaveState(IMxpBundle state)
        {
            base.SaveState(state);
            state.Write(@"WorkOrderId", _workOrderId);
            state.Write(@"WorkTaskId", WorkTaskId);
            state.Write(@"WorkTaskSpareFilter", Filter);
            state.Write(@"CanDoFeedback", CanDoFeedback);
            state.Write(@"ListContextMenu", ContextMenu);
        }

        public override async Task StartAsync()
        {
            await base.StartAsync();
            // System options come first so that CanApproveAll and CanIssueAll are set before rows
            // can be selected. The work order is needed by the approve and issue contexts and by
            // CanEditFeedback.
            SystemOptions = await FetchSystemOptions(CurrentUserProfileConnectionId);
            WorkOrder = await _offlineStore.WorkOrders.FetchWorkOrderAsync(_workOrderId.Value, true);
            await FetchWorkTaskSparesAsync(_workOrderId, WorkTaskId);
            CanDoFeedback = WorkOrder.CanEditFeedback();
            ContextMenu = TaskSparesContextMenu.Default;
        }

        #endregion

        #region P
        public IMvxCommand<int> AddSpareCommand { get; }

        public IMvxCommand ApproveAllSparesCommand { get; }

        public IMvxCommand ApproveSparesCommand { get; }

        public bool CanApproveAll
        {
            get { return _canApproveAll; }
            set { SetProperty(ref _canApproveAll, value); }
        }

        public bool CanDoFeedback
        {
            get { return _canDoFeedback; }
            set { SetProperty(ref _canDoFeedback, value); }
        }

        public bool CanIssueAll
        {
            get { return _canIssueAll; }
            set { SetProperty(ref _canIssueAll, value); }
        }

        public TaskSparesContextMenu ContextMenu
        {
            get { return _contextMenu; }
            set
            {
                // A presentation hint is sent only when the menu value actually changes.
                // SelectionState is reassigned on every set: Default gives None, and any other
                // menu gives Multiple.
                if (SetProperty(ref _contextMenu, value))
                    ChangePresentation(new TaskSparesContextMenuHint(this, _contextMenu));
                SelectionState = value == TaskSparesContextMenu.Default ? SelectionState.None : SelectionState.Multiple;
            }
        }

        public IMvxCommand DeselectAllCommand { get; set; }

        public IMvxCommand FilterSparesCommand { get; set; }

        public SparesListFilterTags FilterTags
        {
            get { return _filterTags; }
            set { SetProperty(ref _filterTags, value); }
        }
        public IMvxCommand IssueAllSparesCommand { get; }

        public IMvxCommand IssueSparesCommand { get; }

        public WorkOrderSparesListSettings ListSettings { get; set; }

        public IMvxAsyncCommand RefreshSparesCommand { get; set; }

        public IMvxCommand SelectAllCommand { get; set; }

        public IMvxCommand<FilterTag> SelectFilterTagCommand { get; }

        public IMvxCommand<SpareItemViewModel> SelectSpareCommand { get; set; }

        public ObservableCollection<SpareItemViewModel> Spares
        {
            // The collection is created on first read, so bindings never see null before
            // FilterSpares assigns a list.
            get { return _spares ?? (_spares = new ObservableCollection<SpareItemViewModel>()); }
            set { SetProperty(ref _spares, value); }
        }

        public IMvxCommand<SpareItemViewModel> ViewSpareCommand { get; set; }

        /// <summary>
        /// When this has a value, spares are fetched for that task only. When it is null, they are
        /// fetched for the whole work order.
        /// </summary>
        public int? WorkTaskId
        {
            get { return _workTaskId; }
            set { SetProperty(ref _workTaskId, value); }
        }

        #endregion

        #region Implementation of ISparesViewModel

        /// <summary>
        /// Clears the base selection and then returns to the Default menu, which also sets
        /// SelectionState back to None.
        /// </summary>
        public void ExitBatchOperationMode()
        {
            base.DeselectAll();
            ContextMenu = TaskSparesContextMenu.Default;
        }

        /// <summary>
        /// Guard flag: while true, further approve requests return early. It is cleared only in the
        /// completion handler.
        /// </summary>
        public bool IsBusyWithApproveAllBackgroundTask { get; private set; }

        public bool IsBusyWithIssueAllBackgroundTask { get; private set; }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            private set { SetProperty(ref _isRefreshing, value); }
        }

        public int SelectedIndex { get; set; }

        public SystemOptions SystemOptions
        {
            get { return _systemOptions; }
            set
            {
                if (SetProperty(ref _systemOptions, value))
                    SetSystemOptionFlags();
            }
        }

        public WorkOrder WorkOrder
        {
            get { return _workOrder; }
            set
            {
                if (SetProperty(ref _workOrder, value))
                    ChangePresentation(new RefreshToolBarHint(this, _workOrder?.Code));
            }
        }

        public int? WorkOrderId
        {
            get { return _workOrderId; }
            set { SetProperty(ref _workOrderId, value); }
        }

        #endregion

        #region P + F

        /// <summary>
        /// Calling .Value on the nullable id throws InvalidOperationException if the active
        /// connection has no id.
        /// </summary>
        private int CurrentUserProfileConnectionId => Mxp.App.State().ActiveUserProfileConnection.Id.Value;

        /// <summary>
        /// The setter selects the matching tag but does not re-filter the rows. FilterBy does the
        /// reverse: it re-filters without touching the tag selection.
        /// </summary>
        private WorkTaskSpareFilter Filter
        {
            get { return _filter; }
            set
            {
                _filter = value;
                SelectFilterTag(FilterTags[_filter]);
            }
        }

        #endregion

        #region Overrides of MxpListViewModel

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the three long-lived subscriptions made in OnSubscribeEvents.
                Messenger.Unsubscribe<WorkOrderErrorsUpdatedEvent>(_workOrderErrorsUpdatedToken);
                Messenger.Unsubscribe<WorkTaskSparesUpdatedEvent>(_workTaskSparesUpdatedEventToken);
                Messenger.Unsubscribe<WorkTaskSparesDeletedEvent>(_workTaskSparesDeletedEventToken);
            }

            base.Dispose(disposing);
        }

        protected override void OnSubscribeEvents()
        {
            base.OnSubscribeEvents();
            // The null checks keep repeated calls from subscribing the same handler twice.
            if (_workOrderErrorsUpdatedToken == null)
                _workOrderErrorsUpdatedToken = Messenger.SubscribeOnMainThread<WorkOrderErrorsUpdatedEvent>(OnWorkOrderErrorsUpdated);
            if (_workTaskSparesUpdatedEventToken == null)
                _workTaskSparesUpdatedEventToken = Messenger.SubscribeOnMainThread<WorkTaskSparesUpdatedEvent>(OnSparesUpdated);
            if (_workTaskSparesDeletedEventToken == null)
                _workTaskSparesDeletedEventToken = Messenger.SubscribeOnMainThread<WorkTaskSparesDeletedEvent>(OnSparesDeleted);
        }

        #endregion

        #region F

        private void AddSpare(int value)
        {
            Insights.Track(@"AddStockItemWizardStart");
            // The command parameter is an integer cast to the item type. Only the four wizard
            // types below are handled. Any other value, such as TravelItem or AdHocItem, throws
            // NotImplementedException.
            var spareItemType = (WorkTaskSpareItemType) value;
            switch (spareItemType)
            {
                case WorkTaskSpareItemType.StockItem:
                    Mxp.App.NavigationService().ShowAddStockItemSpareWizard(_workOrderId.Value);
                    break;
                case WorkTaskSpareItemType.CodedNonStockItem:
                    Mxp.App.NavigationService().ShowAddCodedNonStockItemSpareWizard(_workOrderId.Value);
                    break;
                case WorkTaskSpareItemType.ContractorItem:
                    Mxp.App.NavigationService().ShowAddContractorItemSpareWizard(_workOrderId.Value);
                    break;
                case WorkTaskSpareItemType.DirectPurchaseItem:
                    Mxp.App.NavigationService().ShowAddDirectPurchaseItemSpareWizard(_workOrderId.Value);
                    break;
                default:
                    throw new NotImplementedException(string.Format(@"Invalid work task spare item type: [{0}]", spareItemType));
            }
        }

        private void ApproveAllSpares()
        {
            // Uses the rows currently shown, so the active filter and search apply. Header rows
            // have a null Spare and are skipped. Distinct removes repeated ids.
            var spareIds = Spares.Where(x => x.Spare != null).Select(x => x.Spare.Id.Value).Distinct().ToList();
            ApproveSpares(spareIds);
        }

        private void ApproveSpares()
        {
            if (SelectedItems.Count <= 0) return;
            // Selected items are cast to SpareItemViewModel and their Spare is read directly.
            // SelectAll keeps header rows out of the selection.
            var spareIds = SelectedItems.Cast<SpareItemViewModel>().Select(x => x.Spare.Id.Value).Distinct().ToList();
            ApproveSpares(spareIds);
        }

        private void ApproveSpares(List<int> spareIds)
        {
            // Empty id lists and requests made while an approve is running are dropped silently,
            // so only one approve runs at a time.
            if (spareIds.Count <= 0 || IsBusyWithApproveAllBackgroundTask) return;
            IsBusyWithApproveAllBackgroundTask = true;
            _approveAllSpinner = ShowProgressSpinner(AppResources.ApprovingSpares);
            // The completion subscription is made before the task starts, so the completion event
            // is received by OnCompleteApproveAllSparesCompleted.
            _approveAllToken = Messenger.SubscribeOnMainThread<ApproveTaskSparesCompletedEvent>(OnCompleteApproveAllSparesCompleted);
            _approveAllBackgroundTask = IoC.Resolve<IApplicationBackgroundTask<ApproveTaskSparesBackgroundTaskContext>>();
            _approveAllBackgroundTask.StartAsync(new ApproveTaskSparesBackgroundTaskContext(WorkOrder, spareIds));
        }

        private void CalculateCounts(List<WorkTaskSpare> spares)
        {
            // Counts come from all fetched data, whatever the search string. For example, 3 stock
            // items, 1 contractor item and 1 travel item give All 5, Stock 3, NonStock 1 and Other
            // 1.
            _viewAllFilter.Count = spares.Count;
            _viewStockFilter.Count = spares.Count(x => x.ItemType == WorkTaskSpareItemType.StockItem);
            _viewNonStockFilter.Count = spares.Count(x => x.ItemType == WorkTaskSpareItemType.CodedNonStockItem || x.ItemType == WorkTaskSpareItemType.DirectPurchaseItem || x.ItemType == WorkTaskSpareItemType.ContractorItem);
            _viewOtherFilter.Count = spares.Count(x => x.ItemType == WorkTaskSpareItemType.TravelItem || x.ItemType == WorkTaskSpareItemType.AdHocItem);
        }

        /// <summary>
        /// Selecting all and selecting one row use the same rule: allowed when either approve or
        /// issue is enabled.
        /// </summary>
        private bool CanSelectAllSpares()
        {
            return CanApproveAll || CanIssueAll;
        }

        private bool CanSelectTaskSpare()
        {
            return CanApproveAll || CanIssueAll;
        }

        private void DeselectAllLocal()
        {
            DeselectAll();
        }

        private async Task<SystemOptions> FetchSystemOptions(int userProfileConnectionId)
        {
            var fetchResults = new Notification();
            var systemOptions = await _offlineStore.Settings.FetchSystemOptionsAsync(userProfileConnectionId, fetchResults);
            // On a failed fetch an alert is shown, but whatever the store returned is still passed
            // back. A null result makes SetSystemOptionFlags treat both options as false.
            if (!fetchResults.IsValid()) {
                await ShowAlertAsync(@"SystemOptions fetch error:" + fetchResults, AlertSeverity.Error);
            }
            return systemOptions;
        }

        private async Task FetchWorkTaskSparesAsync(int? workOrderId, int? workTaskId)
        {
            // A call made while a fetch is already running is dropped, not queued.
            if (!IsRefreshing) {
                IsRefreshing = true;
                var results = new Notification();
                // The task id takes precedence. The work order id is used only when there is no
                // task id, and it must have a value then.
                if (workTaskId.HasValue) {
                    _sparesData = await _offlineStore.WorkTaskSpares.FetchWorkTaskSparesByParentIdAsync(workTaskId.Value, results);
                } else {
                   _sparesData = await _offlineStore.WorkTaskSpares.FetchWorkTaskSparesByWorkOrderIdAsync(workOrderId.Value, results);
                }

                if (results.IsValid()) {
                    // Spares pending deletion are removed before counting and display.
                    _sparesData = _sparesData.Where(x => !x.PendingDeletion).ToList();
                    CalculateCounts(_sparesData);
                    FilterSpares();
                }
                else {
                    // On invalid results an alert is shown, and the counts and Spares rows keep
                    // their previous values.
                    await ShowAlertAsync(results.ToString(), AlertSeverity.Error);
                }
                IsRefreshing = false;
            }
        }

        private void FilterBy(WorkTaskSpareFilter bySpareType)
        {
            // Writes the field, not the Filter property, so the tag selection is left to the tag's
            // own command.
            _filter = bySpareType;
            FilterSpares();
        }

        private void FilterByErrors()
        {
            // This is a toggle. For example, with Stock active, the first call saves Stock and
            // shows Errors, and the second call restores Stock and clears the flag.
            if (ListFilteredByErrors) {
                ListFilteredByErrors = false;
                _filter = _previousFilter;
            }
            else {
                ListFilteredByErrors = true;
                _previousFilter = _filter;
                _filter = WorkTaskSpareFilter.Errors;
            }

            FilterSpares();
        }

        private bool FilterSpare(WorkTaskSpareFilter filter, WorkTaskSpareItemType spareType)
        {
            // The default list holds all six types, so All, Errors and any filter not handled
            // below accept every one of these types.
            var spareTypes = new List<WorkTaskSpareItemType> {
                WorkTaskSpareItemType.StockItem,
                WorkTaskSpareItemType.CodedNonStockItem,
                WorkTaskSpareItemType.DirectPurchaseItem,
                WorkTaskSpareItemType.ContractorItem,
                WorkTaskSpareItemType.TravelItem,
                WorkTaskSpareItemType.AdHocItem
            };
            switch (filter)
            {
                case WorkTaskSpareFilter.Stock:
                    spareTypes = new List<WorkTaskSpareItemType> {WorkTaskSpareItemType.StockItem};
                    break;
                case WorkTaskSpareFilter.NonStock:
                    spareTypes = new List<WorkTaskSpareItemType> {WorkTaskSpareItemType.CodedNonStockItem, WorkTaskSpareItemType.DirectPurchaseItem, WorkTaskSpareItemType.ContractorItem};
                    break;
                case WorkTaskSpareFilter.Other:
                    spareTypes = new List<WorkTaskSpareItemType> {WorkTaskSpareItemType.TravelItem, WorkTaskSpareItemType.AdHocItem};
                    break;
            }
            // For example, the NonStock filter with a ContractorItem returns true, and with a
            // TravelItem returns false.
            return spareTypes.Any(x => x == spareType);
        }

        private void FilterSpares()
        {
            if (_sparesData == null) return;
            var workTaskSpares = _sparesData;
            // Search narrows the data before the type or error filter is applied. An empty search
            // string keeps every spare.
            if (!string.IsNullOrEmpty(ListSettings.SearchString)) {
                workTaskSpares = _sparesData.Where(x => Match(x, ListSettings.SearchString)).ToList();
            }

            var spares = new ObservableCollection<SpareItemViewModel>();
            if (_filter == WorkTaskSpareFilter.Errors)
            {
                // The Errors view shows only spares with a positive ErrorCount, grouped by Key and
                // added through AddSpareGroups.
                var groupedSpares = workTaskSpares.Where(x => x.ErrorCount > 0).ToList().GroupSparesBy(spare => spare.Key);
                spares.AddSpareGroups(_offlineStore, groupedSpares);
            }
            else {
                var filteredSpares = (_filter != WorkTaskSpareFilter.All)
                    ? workTaskSpares.Where(x => FilterSpare(_filter, x.ItemType)).ToList()
                    : workTaskSpares;
                switch (_filter)
                {
                    case WorkTaskSpareFilter.Stock:
                        // For each group returned by GroupSparesBy, a header row is added first
                        // (null spare, the group key as title), then its spares. For example,
                        // warehouses A with two spares and B with one give header A, two rows,
                        // header B, one row.
                        var allStockGroups = filteredSpares.GroupSparesBy(spare => spare.WarehouseDescription);
                        foreach (var allStockGroup in allStockGroups) {
                            spares.Add(new SpareItemViewModel(_offlineStore, null, 0.0, allStockGroup.Key));
                            spares.AddSpares(_offlineStore, allStockGroup.Value);
                        }

                        break;
                    case WorkTaskSpareFilter.NonStock:
                        // Non-stock rows use the same header-then-items layout, grouped by
                        // supplier description instead of warehouse.
                        var nonStoreGroups = filteredSpares.GroupSparesBy(spare => spare.SupplierDescription);
                        foreach (var allStockGroup in nonStoreGroups) {
                            spares.Add(new SpareItemViewModel(_offlineStore, null, 0.0, allStockGroup.Key));
                            spares.AddSpares(_offlineStore, allStockGroup.Value);
                        }

                        break;
                    default:
                        spares.AddSpares(_offlineStore, filteredSpares);
                        break;
                }
            }
            // Error flags come from all fetched data, not from the searched or filtered rows, so
            // the errors toggle stays visible even when no error rows are shown.
            var hasErrors = _sparesData.Any(x => x.ErrorCount > 0);
            HasErrors = hasErrors;
            HasListErrors = hasErrors;
            // A new collection replaces Spares rather than the existing one being changed, so
            // bindings get one property change per filter pass.
            Spares = spares;
        }

        private void HandleSparesResults(Notification results, string updateMessage)
        {
            // The update message is shown as a toast whether or not the results are valid.
            if (!string.IsNullOrWhiteSpace(updateMessage)) {
                ShowToastAsync(updateMessage);
            }

            if (results.IsValid()) {
                // On success, batch mode ends and the list is refetched. Neither call is awaited.
                // On failure, the selection and batch mode stay as they were.
                ExitBatchOperationMode();
                FetchWorkTaskSparesAsync(_workOrderId, WorkTaskId);
            }
            else {
                ShowAlertAsync(results.ToString(), AlertSeverity.Error);
            }
        }

        private void IssueAllSpares()
        {
            // Uses the same rule as ApproveAllSpares: spare ids from the visible rows, with header
            // rows left out and repeated ids removed.
            var spareIds = Spares.Where(x => x.Spare != null).Select(x => x.Spare.Id.Value).Distinct().ToList();
            IssueSpares(spareIds);
        }

        private void IssueSpares()
        {
            if (SelectedItems.Count <= 0) return;
            var spareIds = SelectedItems.Cast<SpareItemViewModel>().Select(x => x.Spare.Id.Value).Distinct().ToList();
            IssueSpares(spareIds);
        }

        private void IssueSpares(IReadOnlyCollection<int> spareIds)
        {
            // As with approving, empty requests and requests made during a running issue are
            // dropped.
            if (spareIds.Count <= 0 || IsBusyWithIssueAllBackgroundTask) return;
            IsBusyWithIssueAllBackgroundTask = true;
            _issueAllSpinner = ShowProgressSpinner(AppResources.MessageIssuingSpares);
            _issueAllToken = Messenger.SubscribeOnMainThread<IssueTaskSparesCompletedEvent>(OnCompleteIssueAllSparesCompleted);
            _issueAllBackgroundTask = IoC.Resolve<IApplicationBackgroundTask<IssueTaskSparesBackgroundTaskContext>>();
            // The ids are copied into a new list for the background task context.
            _issueAllBackgroundTask.StartAsync(new IssueTaskSparesBackgroundTaskContext(WorkOrder, spareIds.ToList()));
        }

        private bool Match(WorkTaskSpare workTaskSpare, string searchTerm)
        {
            // A spare matches if any of these six fields contains the search term. For example,
            // "bolt" matches an item description of "M8 BOLT".
            return Match(workTaskSpare.ItemCode, searchTerm)
                   || Match(workTaskSpare.ItemDescription, searchTerm)
                   || Match(workTaskSpare.UnitCode, searchTerm)
                   || Match(workTaskSpare.UnitDescription, searchTerm)
                   || Match(workTaskSpare.WarehouseCode, searchTerm)
                   || Match(workTaskSpare.WarehouseDescription, searchTerm);
        }

        private bool Match(string field, string contains)
        {
            var result = false;
            // The match ignores case by upper-casing both strings. Null or empty fields never
            // match.
            if (!string.IsNullOrEmpty(field)) {
                result = field.ToUpperInvariant().Contains(contains.ToUpperInvariant());
            }
            return result;
        }

        private void OnCompleteApproveAllSparesCompleted(ApproveTaskSparesCompletedEvent @event)
        {
            // Completion events for other work orders are ignored, so a task started by another
            // screen does not clear this screen's state.
            if (@event.Args.WorkOrder?.Id != _workOrderId) return;
            _approveAllToken?.Dispose();
            _approveAllSpinner?.Dismiss();
            _approveAllSpinner = null;
            _approveAllToken = null;
            // The busy flag is cleared only after the results are handled, so the approve guard
            // stays set while HandleSparesResults runs.
            HandleSparesResults(@event.Args.Results, @event.Args.UpdateMessage);
            _approveAllBackgroundTask = null;
            IsBusyWithApproveAllBackgroundTask = false;
        }

        private void OnCompleteIssueAllSparesCompleted(IssueTaskSparesCompletedEvent @event)
        {
            // Filters events by work order in the same way as the approve handler, then dismisses
            // the spinner and clears the issue busy flag last.
            if (@event.Args.WorkOrder?.Id != _workOrderId) return;
            _issueAllToken.Dispose();
            _issueAllSpinner?.Dismiss();
            _issueAllSpinner = null;
            HandleSparesResults(@event.Args.Results, @event.Args.UpdateMessage);
            _issueAllBackgroundTask = null;
            IsBusyWithIssueAllBackgroundTask = false;
        }

        private async Task OnSpareChanges(WorkOrderChildrenChangedEventArgs args)
        {
            // Skips changes that arrive during a running fetch. A refetch happens only when the
            // event lists this screen's work order id.
            if (_isRefreshing) return;
            if (args.WorkOrderIds.Any(x => x == _workOrderId))
                await FetchWorkTaskSparesAsync(_workOrderId, WorkTaskId);
        }

        /// <summary>
        /// Messenger handlers have to be void, so they are async void and await the shared change
        /// handler.
        /// </summary>
        private async void OnSparesDeleted(WorkTaskSparesDeletedEvent @event)
        {
            await OnSpareChanges(@event.Args);
        }

        private async void OnSparesUpdated(WorkTaskSparesUpdatedEvent @event)
        {
            await OnSpareChanges(@event.Args);
        }

        private void OnWorkOrderErrorsUpdated(WorkOrderErrorsUpdatedEvent @event)
        {
            // Deleted errors reset a spare's count to 0 first, then the new records set it. For
            // example, a spare with deleted errors and one new record ends at 1. Spares named in
            // neither list keep their count.
            foreach (var spare in _sparesData) {
                var deletedErrors = @event.Args.DeletedRecords.Where(x => x.WorkTaskSpareId == spare.Id).ToList();
                if (deletedErrors.Count > 0) {
                    spare.ErrorCount = 0;
                }
                var foundErrors = @event.Args.Records.Where(x => x.WorkTaskSpareId == spare.Id).ToList();
                if (foundErrors.Count > 0) {
                    spare.ErrorCount = foundErrors.Count;
                }
            }
            // Re-filters so that the Errors view, the row contents and HasErrors reflect the new
            // counts.
            FilterSpares();
        }

        private void SelectAll()
        {
            // Does nothing when neither approve nor issue is enabled.
            if (!CanSelectAllSpares()) return;
            // Selection uses every spare row in the list, leaving out group header rows.
            var spares = _spares.Where(x => x.Spare != null).ToList();
            base.SelectAll(spares);
        }

        private void SelectFilterTag(FilterTag filterTag)
        {
            FilterTags.SelectTag(filterTag);
        }

        private void SelectTaskSpare(SpareItemViewModel spareItemViewModel)
        {
            // Selecting a row switches to batch mode first, which sets SelectionState to Multiple,
            // and only then toggles the row.
            ContextMenu = TaskSparesContextMenu.BatchOperations;
            ToggleSelection(spareItemViewModel);
        }

        private void SetSystemOptionFlags()
        {
            // Missing options count as false. For example, material manager on and requisitions
            // off enable both approve and issue. Requisitions on disables both. Both off enable
            // issue only.
            var canManageMaterial = SystemOptions?.UseMaterialManager ?? false;
            var canRequisition = SystemOptions?.UseRequisitions ?? false;
            CanApproveAll = canManageMaterial && !canRequisition;
            CanIssueAll = !canRequisition;
        }

        private async Task ShowErrorsAsync()
        {
            var results = new Notification();
            var errors = new List<WorkOrderError>();
            // Errors are fetched one spare at a time and share a single Notification. Any failure
            // shows an alert instead of navigating to the error list.
            foreach (var spare in _sparesData.Where(x => x.ErrorCount > 0)) {
                errors.AddRange(await _offlineStore.Errors.FetchErrorsAsync(ErrorPathBuilder.ForTaskSpare(spare.UserProfileConnectionId, spare.WorkOrderId, spare.Id.Value), results));
            }
            if (results.IsValid()) {
                Mxp.App.NavigationService().ShowWorkOrderErrors(errors);
            }
            else {
                await ShowAlertAsync(results.ToString(), AlertSeverity.Error);
            }
        }

        private void ViewSpare(SpareItemViewModel spareItemViewModel)
        {
            // In batch mode a tap toggles the row's selection. Otherwise it opens the spare, with
            // editability taken again from the work order's CanEditFeedback.
            if (ContextMenu == TaskSparesContextMenu.BatchOperations) {
                ToggleSelection(spareItemViewModel);
            }
            else {
                Mxp.App.NavigationService().ShowSpare(spareItemViewModel, WorkOrder.CanEditFeedback());
            }
        }

        #endregion
    }
}
