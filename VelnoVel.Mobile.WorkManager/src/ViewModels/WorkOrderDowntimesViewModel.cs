/*
 * Backs the list of downtime records for one work order. StartAsync loads the work order and its
 * downtimes from the offline store into _downtimesData, the master list, and
 * FilterWorkOrderDowntimes builds the bound WorkOrderDowntimes collection from it as new item view
 * models. Messenger handlers, subscribed in OnSubscribeEvents and run on the main thread, update
 * the master list or the cached work order when they change elsewhere. Commands cover opening,
 * adding, multi-select deletion, refresh, an errors-only toggle and listing the errors of flagged
 * records. WorkOrderId must be set by Initialise or LoadState before StartAsync runs, because
 * every store call is keyed on it.
 */
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class WorkOrderDowntimesViewModel : MxpListViewModel, IWorkOrderDowntimesViewModel, IListViewModelErrorBar
    {
        private WorkOrderDowntimesContextMenu _contextMenu;
        private MvxSubscriptionToken _downtimeDeletedSubscriptionToken;
        private MvxSubscriptionToken _downtimeUpdatedSubscriptionToken;
        private IMvxCommand _filterListByErrorsCommand;
        private bool _hasErrors;
        private bool _hasListErrors;
        private bool _isRefreshing;
        /// <summary>
        /// Filter that was in force when the errors-only view was switched on, so FilterByErrors
        /// can restore it when the view is switched off.
        /// </summary>
        private WorkOrderDowntimeFilter _lastKnownWorkOrderDowntimeFilter;
        private bool _listFilteredByErrors;
        private readonly IOfflineStore _offlineStore;
        private IMvxAsyncCommand _showErrorsCommand;
        private WorkOrderDowntimesStateRules _stateRules;
        /// <summary>
        /// Filter chosen for the list; it starts as All and is written to and read back from saved
        /// state.
        /// </summary>
        private WorkOrderDowntimeFilter _workOrderDowntimeFilter;
        private ObservableCollection<WorkOrderDowntimeItemViewModel> _workOrderDowntimes;
        private MvxSubscriptionToken _workOrderErrorsUpdatedToken;
        private MvxSubscriptionToken _workOrdersUpdatedToken;
        /// <summary>
        /// Master list of every fetched downtime, including records pending deletion. It starts
        /// empty, so filtering before the first fetch yields an empty list rather than failing.
        /// </summary>
        private List<WorkOrderDowntime> _downtimesData = new List<WorkOrderDowntime>();

        public WorkOrderDowntimesViewModel(IOfflineStore offlineStore)
        {
            _offlineStore = offlineStore;
            _workOrderDowntimeFilter = WorkOrderDowntimeFilter.All;
            StateRules = new WorkOrderDowntimesStateRules();
            ViewWorkOrderDowntimeCommand =
                new MvxCommand<WorkOrderDowntimeItemViewModel>(ViewWorkOrderDowntime);
            // The can-execute check reads StateRules each time it runs; UpdateStateRules sets the
            // flag from the work order after StartAsync.
            AddWorkOrderDowntimeCommand = new MvxCommand(AddDowntime, CanAddWorkOrderDowntime);
            DeleteWorkOrderDowntimeCommand = new MvxAsyncCommand(DeleteDowntimesAsync);
            FilterListByErrorsCommand = new MvxCommand(FilterByErrors);
            ShowErrorsCommand = new MvxAsyncCommand(ShowErrorsAsync);
            RefreshWorkOrderDowntimeCommand = new MvxAsyncCommand(RefreshDowntime);
            SelectWorkOrderDowntimeCommand = new MvxCommand<WorkOrderDowntimeItemViewModel>(SelectWorkOrderDowntime);
            SelectAllCommand = new MvxCommand(SelectAll);
            DeselectAllCommand = new MvxCommand(DeselectAllLocal);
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

        public override void Initialise(IMxpBundle parameters)
        {
            // A bundle without the key gives WorkOrderId 0.
            WorkOrderId = parameters.Read("WorkOrderId", 0);
        }

        public override void LoadState(IMxpBundle state)
        {
            base.LoadState(state);

            WorkOrderId = state.Read("WorkOrderId", 0);
            _workOrderDowntimeFilter = state.Read("WorkOrderDowntimeFilter", WorkOrderDowntimeFilter.All);
            // Replaces the instance created in the constructor with the saved rules, or with
            // default(WorkOrderDowntimesStateRules) when none were saved.
            StateRules = state.Read("StateRules", default(WorkOrderDowntimesStateRules));
        }

        public override void SaveState(IMxpBundle state)
        {
            base.SaveState(state);

            state.Write("WorkOrderId", WorkOrderId);
            state.Write("WorkOrderDowntimeFilter", _workOrderDowntimeFilter);
            state.Write("StateRules", StateRules);
        }

        public override async Task StartAsync()
        {
            await base.StartAsync();

            // The work order is loaded first and UpdateStateRules runs last, because the state
            // rules are derived from WorkOrder.
            WorkOrder = await _offlineStore.WorkOrders.FetchWorkOrderAsync(WorkOrderId, true);
            await FetchWorkOrderDowntimes();

            UpdateStateRules();
        }

        public IMvxCommand AddWorkOrderDowntimeCommand { get; }

        public WorkOrderDowntimesContextMenu ContextMenu
        {
            get => _contextMenu;
            set
            {
                // SetProperty returns false when the value is unchanged, so the presentation hint
                // is sent only on a real change.
                if (SetProperty(ref _contextMenu, value))
                {
                    ChangePresentation(new WorkOrderDowntimesContextMenuHint(this, _contextMenu));
                }
            }
        }

        public IMvxAsyncCommand DeleteWorkOrderDowntimeCommand { get; }

        public IMvxAsyncCommand RefreshWorkOrderDowntimeCommand { get; }

        /// <summary>
        /// Null when nothing is selected or the selected item is not a downtime item.
        /// </summary>
        public WorkOrderDowntimeItemViewModel SelectedWorkOrderDowntimeItem => SelectedItem as WorkOrderDowntimeItemViewModel;
        public WorkOrderDowntimesStateRules StateRules
        {
            get => _stateRules;
            set => SetProperty(ref _stateRules, value);
        }

        public IMvxCommand<WorkOrderDowntimeItemViewModel> ViewWorkOrderDowntimeCommand { get; }

        public WorkOrder WorkOrder { get; set; }

        public ObservableCollection<WorkOrderDowntimeItemViewModel> WorkOrderDowntimes
        {
            get
            {
                // Created through the setter so the change notification fires and the view binds
                // to a non-null collection.
                if (_workOrderDowntimes == null)
                {
                    WorkOrderDowntimes = new ObservableCollection<WorkOrderDowntimeItemViewModel>();
                }
                return _workOrderDowntimes;
            }
            set => SetProperty(ref _workOrderDowntimes, value);
        }

        public IMvxCommand DeselectAllCommand { get; set; }
        public bool HasAnySelection => SelectionCount > 0;
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public IMvxCommand SelectAllCommand { get; set; }
        public IMvxCommand<WorkOrderDowntimeItemViewModel> SelectWorkOrderDowntimeCommand { get; set; }
        public int WorkOrderId { get; set; }

        protected override void OnSubscribeEvents()
        {
            base.OnSubscribeEvents();
            // Tokens are kept so OnUnsubscribeEvents can remove exactly these four subscriptions;
            // main-thread delivery lets the handlers replace bound properties.
            _downtimeUpdatedSubscriptionToken = Mxp.Messenger.SubscribeOnMainThread<WorkOrderDowntimesUpdatedEvent>(OnWorkOrderDowntimeUpdated);
            _downtimeDeletedSubscriptionToken = Mxp.Messenger.SubscribeOnMainThread<WorkOrderDowntimeDeletedEvent>(OnWorkOrderDowntimeDeleted);
            _workOrderErrorsUpdatedToken = Mxp.Messenger.SubscribeOnMainThread<WorkOrderErrorsUpdatedEvent>(OnWorkOrderErrorsUpdated);
            _workOrdersUpdatedToken = Mxp.Messenger.SubscribeOnMainThread<WorkOrdersUpdatedEvent>(OnWorkOrdersUpdated);
        }

        protected override void OnUnsubscribeEvents()
        {
            base.OnUnsubscribeEvents();

            Mxp.Messenger.Unsubscribe<WorkOrderDowntimesUpdatedEvent>(_downtimeUpdatedSubscriptionToken);
            Mxp.Messenger.Unsubscribe<WorkOrderDowntimeDeletedEvent>(_downtimeDeletedSubscriptionToken);
            Mxp.Messenger.Unsubscribe<WorkOrderErrorsUpdatedEvent>(_workOrderErrorsUpdatedToken);
            Mxp.Messenger.Unsubscribe<WorkOrdersUpdatedEvent>(_workOrdersUpdatedToken);
        }

        private void AddDowntime()
        {
            Mxp.Insights.Track("EventAddWorkOrderDowntimeStart");
            Mxp.App.NavigationService().ShowAddWorkOrderDowntime(WorkOrderId);
        }

        /// <summary>
        /// Can-execute predicate for AddWorkOrderDowntimeCommand.
        /// </summary>
        private bool CanAddWorkOrderDowntime()
        {
            return StateRules.CanAddWorkOrderDowntime;
        }

        private async Task DeleteDowntimesAsync()
        {
            // Returns before asking for confirmation when nothing is selected.
            if (!HasAnySelection)
            {
                return;
            }

            var confirmation = await ShowConfirmationAsync(Resources.AppResources.ConfirmationDeleteWorkOrderDowntime);

            if (confirmation != ConfirmationButtonResult.Yes)
            {
                return;
            }

            Notification results = new Notification();
            // The selection is copied first so the loop does not enumerate SelectedItems while
            // deletions are in progress. Every selected record is attempted and all messages are
            // gathered; on any failure the combined alert is shown and the selection is kept,
            // otherwise the selection is cleared. _downtimesData is not changed here; the list
            // changes only through the deleted and updated event handlers.
            foreach (var downtime in SelectedItems.ToList())
            {
                results.AddRange(await _offlineStore.WorkOrderDowntimes.DeleteWorkOrderDowntimeAsync((downtime as WorkOrderDowntimeItemViewModel).WorkOrderDowntime));
            }
            if (!results.IsValid())
            {
                await ShowAlertAsync(results.ToStringWithLineFeeds());
                return;
            }
            DeselectAll();
        }

        private void DeselectAllLocal()
        {
            DeselectAll();
        }

        private async Task FetchWorkOrderDowntimes()
        {
            // IsRefreshing stays true until any alert has been awaited.
            IsRefreshing = true;
            Notification results = new Notification();
            // The fetch result is assigned before validity is checked, so on failure the master
            // list holds what the fetch returned while WorkOrderDowntimes keeps its previous
            // items.
            _downtimesData = await _offlineStore.WorkOrderDowntimes.FetchWorkOrderDowntimesAsync(WorkOrderId, results);

            if (results.IsValid())
            {
                var hasErrorsInside = _downtimesData.Any(x => x.ErrorCount > 0);
                HasErrors = hasErrorsInside;
                HasListErrors = hasErrorsInside;
                WorkOrderDowntimes = FilterWorkOrderDowntimes(_workOrderDowntimeFilter);
            }
            else
            {
                await ShowAlertAsync(results.ToString());
            }
            IsRefreshing = false;
        }

        /// <summary>
        /// Toggles the errors-only view. Example: with filter All, the first call stores All and
        /// shows only records with errors; the second call restores All.
        /// </summary>
        private void FilterByErrors()
        {
            if (ListFilteredByErrors)
            {
                ListFilteredByErrors = false;
                WorkOrderDowntimes = FilterWorkOrderDowntimes(_lastKnownWorkOrderDowntimeFilter);
            }
            else
            {
                ListFilteredByErrors = true;
                _lastKnownWorkOrderDowntimeFilter = _workOrderDowntimeFilter;
                WorkOrderDowntimes = FilterWorkOrderDowntimes(WorkOrderDowntimeFilter.Errors);
            }

        }

        private ObservableCollection<WorkOrderDowntimeItemViewModel> FilterWorkOrderDowntimes(WorkOrderDowntimeFilter filter)
        {
            var results = new ObservableCollection<WorkOrderDowntimeItemViewModel>();

            // Any filter other than All keeps only records with ErrorCount above zero. Example: A
            // (ErrorCount 2), B (0) and C (1, pending deletion) give A and B under All and only A
            // under Errors; C is always dropped by the next step.
            var data = filter != WorkOrderDowntimeFilter.All ? _downtimesData.Where(x => x.ErrorCount > 0) : _downtimesData;

            foreach (var item in data.Where(x => !x.PendingDeletion).ToList())
            {
                results.Add(new WorkOrderDowntimeItemViewModel(item));
            }

            // The error flags are computed over the whole master list, not the filtered result, so
            // they still report errors while the errors-only view is showing.
            HasErrors = _downtimesData.Any(x => x.ErrorCount > 0);
            HasListErrors = HasErrors;

            return results;
        }

        private void OnWorkOrderDowntimeDeleted(WorkOrderDowntimeDeletedEvent @event)
        {
            // An Id that is not in the master list is ignored and the list is not rebuilt.
            var downtimeItem = _downtimesData.FirstOrDefault(x => x.Id == @event.Id);

            if (downtimeItem != null)
            {
                _downtimesData.Remove(downtimeItem);
                WorkOrderDowntimes = FilterWorkOrderDowntimes(ListFilteredByErrors ? WorkOrderDowntimeFilter.Errors : _workOrderDowntimeFilter);
            }
        }

        private void OnWorkOrderDowntimeUpdated(WorkOrderDowntimesUpdatedEvent @event)
        {
            // Records with no Id or belonging to another work order are skipped. A known record is
            // removed and re-added, so the updated copy moves to the end of the master list; the
            // visible list is rebuilt once per record, keeping the errors-only view if it is
            // active.
            foreach (var updatedDowntimeItem in @event.Args.Records.Where(x => x.Id != null && x.ParentId == WorkOrderId).ToList())
            {
                var downtimeItem = _downtimesData.FirstOrDefault(x => x.Id == updatedDowntimeItem.Id);
                if (downtimeItem == null)
                {
                    _downtimesData.Add(updatedDowntimeItem);
                }
                else
                {
                    _downtimesData.Remove(downtimeItem);
                    _downtimesData.Add(updatedDowntimeItem);
                }
                WorkOrderDowntimes = FilterWorkOrderDowntimes(ListFilteredByErrors ? WorkOrderDowntimeFilter.Errors : _workOrderDowntimeFilter);
            }
        }

        private void OnWorkOrderErrorsUpdated(WorkOrderErrorsUpdatedEvent @event)
        {
            // For each downtime, a deleted error that refers to it resets ErrorCount to 0, and new
            // error records then set it to their count, replacing rather than adding. Example: one
            // deleted and three new errors give 3; a downtime named in neither list keeps its old
            // count.
            foreach (WorkOrderDowntime workOrderDowntime in _downtimesData)
            {
                if (@event.Args.DeletedRecords.Where(x => x.WorkOrderDowntimeId == workOrderDowntime.Id).ToList().Count > 0)
                {
                    workOrderDowntime.ErrorCount = 0;
                }

                var errors = @event.Args.Records.Where(x => x.WorkOrderDowntimeId == workOrderDowntime.Id).ToList();
                if (errors.Count > 0)
                {
                    workOrderDowntime.ErrorCount = errors.Count;
                }
            }

            // The returned collection is not assigned, so this call only refreshes HasErrors and
            // HasListErrors; WorkOrderDowntimes keeps its current items.
            FilterWorkOrderDowntimes(_workOrderDowntimeFilter);
        }

        private void OnWorkOrdersUpdated(WorkOrdersUpdatedEvent @event)
        {
            if (this.WorkOrderDowntimes != null)
            {
                // Replaces the cached work order only when the event carries this WorkOrderId; the
                // state rules are not recomputed here.
                var workOrder = @event.Args.Records.FirstOrDefault(s => s.Id == this.WorkOrderId);

                if (workOrder != null)
                {
                    this.WorkOrder = workOrder;
                }
            }
        }

        private async Task RefreshDowntime()
        {
            await FetchWorkOrderDowntimes();
        }

        private void SelectAll()
        {
            // Selects only the items currently shown, so under the errors-only view only items
            // with errors are selected.
            var list = WorkOrderDowntimes.ToList();
            SelectAll(list);
        }

        private void SelectWorkOrderDowntime(WorkOrderDowntimeItemViewModel workOrderDowntimeItemViewModel)
        {
            // Switches the list into multiple selection before toggling, so a later tap adds to
            // the selection instead of replacing it.
            SelectionState = SelectionState.Multiple;
            ToggleSelection(workOrderDowntimeItemViewModel);
        }

        private async Task ShowErrorsAsync()
        {
            var results = new Notification();
            List<WorkOrderError> errors = new List<WorkOrderError>();

            // Errors are fetched only for downtimes whose ErrorCount is above zero, and each path
            // is built from the record's connection, parent work order and own Id. The results
            // from every fetch are gathered into one notification.
            foreach (var wod in _downtimesData.Where(x => x.ErrorCount > 0))
            {
                errors.AddRange(await _offlineStore.Errors.FetchErrorsAsync(ErrorPathBuilder.ForWorkOrderDowntime(wod.UserProfileConnectionId, wod.ParentId.Value,
                    wod.Id.Value), results));
            }

            if (results.IsValid())
            {
                // The error screen opens only when all fetches succeeded; otherwise the combined
                // messages are shown as an alert.
                Mxp.App.NavigationService().ShowWorkOrderErrors(errors);
            }
            else
            {
                await ShowAlertAsync(results.ToString());
            }
        }

        private void UpdateStateRules()
        {
            // Adding is allowed only when the work order is loaded and allows feedback editing; a
            // null WorkOrder gives false.
            StateRules.CanAddWorkOrderDowntime = WorkOrder?.CanEditFeedback() ?? false;

            ContextMenu = StateRules.CanAddWorkOrderDowntime
                ? WorkOrderDowntimesContextMenu.ShowAddButton
                : WorkOrderDowntimesContextMenu.HideAddButton;
            ChangePresentation(new WorkOrderDowntimesGeneralHint(this,
                WorkOrderDowntimesGeneral.ShowTitle));
        }

        private void ViewWorkOrderDowntime(WorkOrderDowntimeItemViewModel downtimeItem)
        {
            // Tapping an item that is already selected deselects it instead of opening its detail
            // view.
            if (downtimeItem.IsSelected)
            {
                ToggleSelection(downtimeItem);
            }
            else
            {
                Mxp.App.NavigationService().ShowWorkOrderDowntime(downtimeItem.WorkOrderDowntime);
            }
        }
    }
}
