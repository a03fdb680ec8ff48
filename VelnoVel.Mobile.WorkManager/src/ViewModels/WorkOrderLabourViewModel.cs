using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Hints;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.Notifications.Confirmations;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    /// <summary>
    /// A view model that provides presentation logic for the list of labour associated with a work order.
    /// </summary>
    public class WorkOrderLabourViewModel : MxpViewModel, IWorkOrderLabourViewModel
    {
        #region Fields

        private IMvxCommand _filterListByErrorsCommand;
        private bool _hasErrors;
        private bool _hasListErrors;
        private bool _isRefreshing;
        private ObservableCollection<WorkTaskLabourItemViewModel> _labour;
        private MvxSubscriptionToken _labourDeletedSubscriptionToken;
        private MvxSubscriptionToken _labourUpdatedSubscriptionToken;
        private WorkTaskLabourFilter _lastKnownWorkTaskLabourFilter;
        private bool _listFilteredByErrors;
        private List<WorkTaskLabour> _labourData = new List<WorkTaskLabour>();
        private readonly IOfflineStore _offlineStore;
        private IMvxAsyncCommand _showErrorsCommand;
        private WorkOrderLabourStateRules _stateRules;
        private int _totalTimeInMinutes;
        private MvxSubscriptionToken _workOrderErrorsUpdatedToken;
        private MvxSubscriptionToken _workOrdersUpdatedToken;
        private WorkTaskLabourFilter _workTaskLabourFilter;
        private int? _currentUserProfileConnectionId;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// A view model that provides presentation logic for the list of labour associated with a work order.
        /// </summary>
        public WorkOrderLabourViewModel(IOfflineStore offlineStore)
        {
            _offlineStore = offlineStore;
            _workTaskLabourFilter = WorkTaskLabourFilter.All;
            StateRules = new WorkOrderLabourStateRules();

            // Commands
            ViewLabourCommand = new MvxCommand<WorkTaskLabourItemViewModel>(ViewLabour);
            AddLabourCommand = new MvxAsyncCommand(AddLabour, CanAddLabour);
            FilterListByErrorsCommand = new MvxCommand(FilterByErrors);
            ShowErrorsCommand = new MvxAsyncCommand(async () => await ShowErrorsAsync());
            RefreshLabourCommand = new MvxAsyncCommand(async () => await RefreshLabour());
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// A command that filters the list of labour on the screen based on whether they have errors or not.
        /// </summary>
        public IMvxCommand FilterListByErrorsCommand
        {
            get => _filterListByErrorsCommand;
            set => SetProperty(ref _filterListByErrorsCommand, value);
        }

        /// <summary>
        /// A value determining whether there are errors population the list of labour for the work order.
        /// </summary>
        public bool HasErrors
        {
            get => _hasErrors;
            set => SetProperty(ref _hasErrors, value);
        }

        /// <summary>
        /// A value determining whether to enable or disable the filter error labour button.
        /// </summary>
        public bool HasListErrors
        {
            get => _hasListErrors;
            set => SetProperty(ref _hasListErrors, value);
        }

        /// <summary>
        /// A value determining whether the lsit of labour items as filterd by the contained error messages.
        /// </summary>
        public bool ListFilteredByErrors
        {
            get => _listFilteredByErrors;
            set => SetProperty(ref _listFilteredByErrors, value);
        }

        /// <summary>
        /// A command for navigating to the errors for this work order.
        /// </summary>
        public IMvxAsyncCommand ShowErrorsCommand
        {
            get => _showErrorsCommand;
            set => SetProperty(ref _showErrorsCommand, value);
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Initialises the view model.
        /// </summary>
        /// <param name="parameters">The parameters used to initialise the view model.</param>
        public override void Initialise(IMxpBundle parameters)
        {
            WorkOrderId = parameters.Read<int>(nameof(WorkOrderId));
        }

        /// <summary>
        /// Loads the saved state of the view model from the supplied bundle.
        /// </summary>
        /// <param name="state">The saved state of the view model.</param>
        public override void LoadState(IMxpBundle state)
        {
            base.LoadState(state);
            WorkOrderId = state.Read<int>(nameof(WorkOrderId));
            // Falls back to All when no filter was saved.
            _workTaskLabourFilter = state.Read(nameof(WorkTaskLabourFilter), WorkTaskLabourFilter.All);
            StateRules = state.Read(nameof(StateRules),
                (WorkOrderLabourStateRules)null);
        }

        /// <summary>
        /// Saves the state of the view model to the supplied bundle.
        /// </summary>
        /// <param name="state">A bundle in which to save the state of the view model.</param>
        public override void SaveState(IMxpBundle state)
        {
            base.SaveState(state);
            state.Write(nameof(WorkOrderId), WorkOrderId);
            state.Write(nameof(WorkTaskLabourFilter), _workTaskLabourFilter);
            state.Write(nameof(StateRules), StateRules);
        }

        /// <summary>
        /// Executes startup operations after the view model has been initialised.
        /// </summary>
        public override async Task StartAsync()
        {
            await base.StartAsync();
            // The work order must be loaded before the state rules are updated, because those
            // rules read from it.
            WorkOrder = await _offlineStore.WorkOrders.FetchWorkOrderAsync(WorkOrderId, true);
            await FetchWorkOrderLabour();
            UpdateStateRules();
            // As the other tabs do once their work order is there: the menu is built again for the rules (Add).
            ChangePresentation(new RefreshToolBarHint(this, WorkOrder?.Code));
        }

        /// <summary>
        /// A command to add labour to the work order.
        /// </summary>
        public IMvxCommand AddLabourCommand { get; }

        /// <summary>
        /// The labour list of items to present in the view.
        /// </summary>
        public ObservableCollection<WorkTaskLabourItemViewModel> Labour
        {
            get
            {
                if (_labour == null)
                {
                    Labour = new ObservableCollection<WorkTaskLabourItemViewModel>();
                }
                return _labour;
            }
            set => SetProperty(ref _labour, value);
        }

        /// <summary>
        /// A command to refresh the labour list of items.
        /// </summary>
        public IMvxAsyncCommand RefreshLabourCommand { get; }

        /// <summary>
        /// A set of state rules used to determin whether to show or hide screen elements based on the view model state.
        /// </summary>
        public WorkOrderLabourStateRules StateRules
        {
            get => _stateRules;
            set => SetProperty(ref _stateRules, value);
        }

        /// <summary>
        /// A command to view the selected labour item.
        /// </summary>
        public IMvxCommand<WorkTaskLabourItemViewModel> ViewLabourCommand { get; }

        /// <summary>
        /// A value indicating whether the view is refreshing.
        /// </summary>
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        /// <summary>
        /// The total normal and overtime, in minutes, of all labour recorded against the work order.
        /// </summary>
        public int TotalTimeInMinutes
        {
            get => _totalTimeInMinutes;
            set => SetProperty(ref _totalTimeInMinutes, value);
        }

        /// <summary>
        /// The work order to which the labour items are associated.
        /// </summary>
        public WorkOrder WorkOrder { get; set; }

        /// <summary>
        /// The unique identifier of the parent work order.
        /// </summary>
        public int WorkOrderId { get; set; }

        /// <summary>
        /// Subscribes to events.
        /// </summary>
        protected override void OnSubscribeEvents()
        {
            base.OnSubscribeEvents();
            _labourUpdatedSubscriptionToken = Mxp.Messenger.SubscribeOnMainThread<WorkTaskLabourUpdatedEvent>(OnWorkTaskLabourUpdated);
            _labourDeletedSubscriptionToken = Mxp.Messenger.SubscribeOnMainThread<WorkTaskLabourDeletedEvent>(OnWorkTaskLabourDeleted);
            _workOrderErrorsUpdatedToken = Mxp.Messenger.SubscribeOnMainThread<WorkOrderErrorsUpdatedEvent>(OnWorkOrderErrorsUpdated);
            _workOrdersUpdatedToken = Mxp.Messenger.SubscribeOnMainThread<WorkOrdersUpdatedEvent>(OnWorkOrdersUpdated);
        }

        /// <summary>
        /// Unsubscribes from events.
        /// </summary>
        protected override void OnUnsubscribeEvents()
        {
            base.OnUnsubscribeEvents();
            Mxp.Messenger.Unsubscribe<WorkTaskLabourUpdatedEvent>(_labourUpdatedSubscriptionToken);
            Mxp.Messenger.Unsubscribe<WorkTaskLabourDeletedEvent>(_labourDeletedSubscriptionToken);
            Mxp.Messenger.Unsubscribe<WorkOrderErrorsUpdatedEvent>(_workOrderErrorsUpdatedToken);
            Mxp.Messenger.Unsubscribe<WorkOrdersUpdatedEvent>(_workOrdersUpdatedToken);
        }

        #endregion Methods

        #region Helper Properties

        /// <summary>
        /// Read once from the active user profile connection and cached for the lifetime of this
        /// view model. A missing Id throws on first use.
        /// </summary>
        private int CurrentUserProfileConnectionId
        {
            get
            {
                if (!_currentUserProfileConnectionId.HasValue)
                {
                    _currentUserProfileConnectionId = Mxp.App.State().ActiveUserProfileConnection.Id.Value;
                }

                return _currentUserProfileConnectionId.Value;
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// When labour is created automatically from start, pause and stop, the user must confirm
        /// before adding labour manually. Declining leaves the screen unchanged. A failed settings
        /// fetch shows the notification text as an error alert instead of navigating.
        /// </summary>
        private async Task AddLabour()
        {
            Notification results = new Notification();
            SystemOptions sysOptions = await _offlineStore.Settings.FetchSystemOptionsAsync(CurrentUserProfileConnectionId, results);

            if (results.IsValid())
            {
                if (sysOptions.AutomaticallyCreateLabourFromStartPauseStop.GetValueOrDefault())
                {
                    ConfirmationBase addLabourOrder = await
                        ShowConfirmationAsync(new YesNoConfirmation(AppResources.MessagePromptManualLabour,
                            AppResources.MessageAddLabour));

                    if (!addLabourOrder.Confirmed)
                    {
                        return;
                    }
                }

                Mxp.App.NavigationService().ShowAddLabour(WorkOrderId);
            }
            else
            {
                await ShowAlertAsync(results.ToString(), AlertSeverity.Error);
            }
        }

        /// <summary>
        /// Depends on StateRules being non-null. LoadState can assign null when no saved rules
        /// exist.
        /// </summary>
        private bool CanAddLabour()
        {
            return StateRules.CanAddLabour;
        }

        /// <summary>
        /// Replaces the cached data from the offline store. On failure an alert is shown and the
        /// cached list holds whatever the fetch returned. The refreshing flag is cleared in both
        /// cases, but not if the fetch throws.
        /// </summary>
        private async Task FetchWorkOrderLabour()
        {
            IsRefreshing = true;
            Notification results = new Notification();
            _labourData = await _offlineStore.WorkTaskLabour.FetchWorkTaskLabourByWorkOrderAsync(WorkOrderId, results);

            if (results.IsValid())
            {
                bool hasErrors = _labourData.Any(x => x.ErrorCount > 0);
                HasErrors = hasErrors;
                HasListErrors = hasErrors;
                Labour = FilterWorkTaskLabour(_workTaskLabourFilter);
            }
            else
            {
                await ShowAlertAsync(results.ToString(), AlertSeverity.Error);
            }

            IsRefreshing = false;
        }

        /// <summary>
        /// Toggles between the error-only view and the filter that was active before the toggle.
        /// The previous filter is saved before switching so it can be restored on the next press.
        /// _workTaskLabourFilter itself is never changed here.
        /// </summary>
        private void FilterByErrors()
        {
            if (ListFilteredByErrors)
            {
                ListFilteredByErrors = false;
                Labour = FilterWorkTaskLabour(_lastKnownWorkTaskLabourFilter);
            }
            else
            {
                ListFilteredByErrors = true;
                _lastKnownWorkTaskLabourFilter = _workTaskLabourFilter;
                Labour = FilterWorkTaskLabour(WorkTaskLabourFilter.Errors);
            }
        }

        /// <summary>
        /// Builds the flat list the view binds to: undated records first under one header, then one
        /// header per distinct work date in ascending order, each followed by its records. Header
        /// rows are built from the first record of their group with the header flag set to true.
        /// Always recomputes the total time and error flags from the full unfiltered data, so those
        /// never reflect the active filter.
        /// </summary>
        private ObservableCollection<WorkTaskLabourItemViewModel> FilterWorkTaskLabour(WorkTaskLabourFilter filter)
        {
            ObservableCollection<WorkTaskLabourItemViewModel> workTaskLabourItems =
                new ObservableCollection<WorkTaskLabourItemViewModel>();

            // Any filter other than All keeps only records whose ErrorCount is above zero. The All
            // branch reuses the field's own list instead of copying it.
            List<WorkTaskLabour> filteredWorkTaskLabourRecords = filter == WorkTaskLabourFilter.All
                ? _labourData
                : _labourData.Where(x => x.ErrorCount > 0).ToList();

            List<WorkTaskLabour> workTaskLabourWithoutPerformedDate =
                    filteredWorkTaskLabourRecords.Where(x => x.PerformedOn == null).ToList();

            //    WorkTaskLabourDate= no performed on date
            //    WorkTaskLabourItem
            if (workTaskLabourWithoutPerformedDate.Count > 0)
            {
                // A header row is added only when at least one undated record exists, so an empty
                // group produces no header.
                workTaskLabourItems.Add(new WorkTaskLabourItemViewModel(workTaskLabourWithoutPerformedDate.First(),
                    true));
            }

            foreach (WorkTaskLabour workTaskLabourWithNoPerformedDate in workTaskLabourWithoutPerformedDate)
            {
                workTaskLabourItems.Add(new WorkTaskLabourItemViewModel(workTaskLabourWithNoPerformedDate, false));
            }

            //    WorkTaskLabourDate - performed on date
            //    WorkTaskLabourItem
            foreach (DateTime day in
                filteredWorkTaskLabourRecords
                    .Where(x => x.PerformedOn != null)
                    .Select(x => x.PerformedOn.Value.Date)
                    .Distinct()
                    .ToList()
                    .OrderBy(x => x.Date))
            {
                List<WorkTaskLabour> records = filteredWorkTaskLabourRecords
                    .Where(x => x.PerformedOn != null && x.PerformedOn.Value.Date == day.Date).ToList();

                //?: Are there any records to add?
                if (records.Count > 0)
                {
                    workTaskLabourItems.Add(new WorkTaskLabourItemViewModel(records.First(), true));
                }

                foreach (WorkTaskLabour record in records)
                {
                    // Records reaching this point have already passed the error filter, so this
                    // check only repeats it for non-All filters.
                    if (filter != WorkTaskLabourFilter.All && record.ErrorCount <= 0)
                    {
                        continue;
                    }

                    workTaskLabourItems.Add(new WorkTaskLabourItemViewModel(record, false));
                }
            }

            // Sums the normal time and the three overtime buckets across every record, not only
            // the filtered ones. For example, 60 normal plus 30, 15 and 0 overtime gives 105
            // minutes. The result is an int sum, so very large totals would overflow.
            TotalTimeInMinutes = _labourData.Sum(x => x.NormalTime) + _labourData.Sum(x => x.Overtime1) + _labourData.Sum(x => x.Overtime2) + _labourData.Sum(x => x.Overtime3);
            HasErrors = _labourData.Any(x => x.ErrorCount > 0);
            HasListErrors = HasErrors;
            return workTaskLabourItems;
        }

        /// <summary>
        /// Syncs ErrorCount with the error change event. A deleted error resets the count to zero,
        /// and any current errors for the same labour then overwrite it with their count, so the
        /// records list wins over deletions. Records with neither kind of error keep their existing
        /// count.
        /// </summary>
        private void OnWorkOrderErrorsUpdated(WorkOrderErrorsUpdatedEvent @event)
        {
            foreach (WorkTaskLabour labour in _labourData)
            {
                if (@event.Args.DeletedRecords.Where(x => x.WorkTaskLabourId == labour.Id).ToList().Count > 0)
                {
                    labour.ErrorCount = 0;
                }

                List<WorkOrderError> itemErrors = @event.Args.Records.Where(x => x.WorkTaskLabourId == labour.Id).ToList();
                if (itemErrors.Count > 0)
                {
                    labour.ErrorCount = itemErrors.Count;
                }
            }

            // The filtered result is discarded here, so Labour is not replaced. Only the
            // recomputed totals and error flags take effect.
            FilterWorkTaskLabour(_workTaskLabourFilter);
        }

        /// <summary>
        /// The work order is swapped only when the event carries this work order's id. Note that
        /// Labour's getter never returns null.
        /// </summary>
        private void OnWorkOrdersUpdated(WorkOrdersUpdatedEvent @event)
        {
            if (Labour != null)
            {
                WorkOrder workOrder = @event.Args.Records.FirstOrDefault(s => s.Id == WorkOrderId);
                if (workOrder != null)
                {
                    //Update outer scope WorkOrder Labour to new object for filterWorkTaskLabourItem checks.
                    WorkOrder = workOrder;
                }
            }
        }

        /// <summary>
        /// Unknown ids are ignored, so the list is rebuilt only when something was actually
        /// removed.
        /// </summary>
        private void OnWorkTaskLabourDeleted(WorkTaskLabourDeletedEvent @event)
        {
            WorkTaskLabour result = _labourData.FirstOrDefault(x => x.Id == @event.Id);
            if (result != null)
            {
                _labourData.Remove(result);
                Labour = FilterWorkTaskLabour(ListFilteredByErrors ? WorkTaskLabourFilter.Errors : _workTaskLabourFilter);
            }
        }

        /// <summary>
        /// Only records with an Id that belong to this work order are merged. An existing record
        /// with the same Id is replaced, and a new one is appended. The list is rebuilt once per
        /// merged record.
        /// </summary>
        private void OnWorkTaskLabourUpdated(WorkTaskLabourUpdatedEvent @event)
        {
            List<WorkTaskLabour> relevantLabour = @event.Args.Records.Where(x => x.Id != null && x.WorkOrderId == WorkOrderId).ToList();

            foreach (WorkTaskLabour updatedLabourItem in relevantLabour)
            {
                WorkTaskLabour existingLabour = _labourData.FirstOrDefault(x => x.Id == updatedLabourItem.Id);

                if (existingLabour == null)
                {
                    _labourData.Add(updatedLabourItem);
                }
                else
                {
                    _labourData.Remove(existingLabour);
                    _labourData.Add(updatedLabourItem);
                }

                Labour = FilterWorkTaskLabour(ListFilteredByErrors ? WorkTaskLabourFilter.Errors : _workTaskLabourFilter);
            }
        }

        private async Task RefreshLabour()
        {
            await FetchWorkOrderLabour();
        }

        private async Task ShowErrorsAsync()
        {
            Notification results = new Notification();

            List<WorkOrderError> errors = new List<WorkOrderError>();
            foreach (WorkTaskLabour item in _labourData.Where(x => x.ErrorCount > 0))
            {
                // Every record counted here must have UserProfileConnectionId, WorkOrderId and Id
                // set, because .Value is read on each. All fetches share one notification, so a
                // single failure blocks navigation for all of them.
                errors.AddRange(await _offlineStore.Errors.FetchErrorsAsync(ErrorPathBuilder.ForTaskLabour(item.UserProfileConnectionId.Value, item.WorkOrderId.Value, null, item.Id.Value), results));
            }

            if (results.IsValid())
            {
                Mxp.App.NavigationService().ShowWorkOrderErrors(errors);
            }
            else
            {
                await ShowAlertAsync(results.ToString(), AlertSeverity.Error);
            }
        }

        private void UpdateStateRules()
        {
            // Labour can be added only when a work order was loaded and allows feedback editing. A
            // null work order disables adding.
            StateRules.CanAddLabour = WorkOrder?.CanEditFeedback() ?? false;
        }

        private void ViewLabour(WorkTaskLabourItemViewModel labour)
        {
            Mxp.App.NavigationService().ShowLabour(labour.WorkTaskLabour);
        }

        #endregion Commands
    }
}
