/*
 * Drives a three-step wizard that adds a stock item spare to a work order: the user picks a
 * warehouse, then a stock item (through a lookup screen or a barcode scan), then a quantity.
 * StartAsync loads the work order and creates the spare, and the spare's setter builds the
 * validator. Warehouse and stock item choices are merged into that spare as they are set. Lookup
 * screens and the scanner report back through one-shot messenger subscriptions, and their handlers
 * store the choice and advance the step. On completion the spare is filled in, validated and saved
 * offline.
 */
namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    using Core;
    using VelnoVel.Core;
    using Core.Hints;
    using Core.Models;
    using Core.Navigation;
    using Core.ViewModels;
    using Events;
    using Lookups;
    using Models;
    using Repositories;
    using MvvmCross.Commands;
    using Resources;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Globalization;

    public class StockItemWizardViewModel : MxpWizardViewModel, IStockItemWizardViewModel
    {
        #region Fields

        private readonly IAppNavigationService _appNavigationService;

        /// <summary>
        /// _barcodeTemp and _isBusyBarcodeScan let OnScanCompleted make the StockItemSearchPhrase
        /// setter ignore the next assignment after a scan.
        /// </summary>
        private string _barcodeTemp;
        private bool _isBusyBarcodeScan;
        private readonly IOfflineStore _offlineStore;
        private double? _quantityRequired;
        /// <summary>
        /// Messenger tokens for the scan, stock item lookup and warehouse lookup results; each
        /// handler disposes its own token, which ends that subscription.
        /// </summary>
        private MvvmCross.Plugin.Messenger.MvxSubscriptionToken _scanCompletedToken;

        private WorkTaskSpare _spare;
        private StockItem _stockItem;
        private MvvmCross.Plugin.Messenger.MvxSubscriptionToken _stockItemLookupCompletedToken;
        private string _stockItemSearchPhrase;

        private LookupWarehouse _warehouse;
        private MvvmCross.Plugin.Messenger.MvxSubscriptionToken _warehouseLookupCompletedToken;
        private string _wareHouseSearchPhrase;

        private WorkOrder _workOrder;

        #endregion

        #region Constructors

        public StockItemWizardViewModel(
            IOfflineStore offlineStore,
            IAppNavigationService appNavigationService,
            IAppPermissions appPermissions)
            : base(new StockItemWizardStepRegistry())
        {
            _offlineStore = offlineStore;
            _appNavigationService = appNavigationService;

            LookupWarehouseCommand = new MvxCommand(LookupWarehouse);
            LookupStockItemCommand = new MvxCommand(LookupStockItem);
            ClearLookupResultCommand = new MvxCommand(ClearLookupResult);
            ShowErrorsCommand = new MvxAsyncCommand(ShowErrorsAsync);
            ScanBarcodeCommand = new MvxAsyncCommand(ScanBarcodeAsync);

            this.AppPermissions = appPermissions;
        }

        #endregion

        #region Methods

        public override void Initialise(IMxpBundle parameters)
        {
            base.Initialise(parameters);

            // A missing WorkOrderId reads as 0.
            WorkOrderId = parameters.Read("WorkOrderId", 0);
        }

        public override void LoadState(IMxpBundle state)
        {
            base.LoadState(state);

            WorkOrderId = state.Read("WorkOrderId", 0);
            // Spare is restored before Warehouse and StockItem because their setters merge into
            // Spare; in the other order those merges would be skipped while Spare is still null.
            Spare = state.Read<WorkTaskSpare>("WorkTaskSpare");

            Warehouse = state.Read<LookupWarehouse>("Warehouse");
            WareHouseSearchPhrase = state.Read<string>("WarehouseSearchPhrase");

            StockItem = state.Read<StockItem>("StockItem");
            StockItemSearchPhrase = state.Read<string>("StockItemSearchPhrase");
        }

        public override void SaveState(IMxpBundle state)
        {
            base.SaveState(state);

            // Keys must match those read in LoadState; the warehouse phrase is stored under
            // WarehouseSearchPhrase, not the property's spelling.
            state.Write("WorkOrderId", WorkOrderId);
            state.Write("WorkTaskSpare", Spare);

            state.Write("Warehouse", Warehouse);
            state.Write("WarehouseSearchPhrase", WareHouseSearchPhrase);

            state.Write("StockItem", StockItem);
            state.Write("StockItemSearchPhrase", StockItemSearchPhrase);
        }

        public override async Task StartAsync()
        {
            WorkOrder = await _offlineStore.WorkOrders.FetchWorkOrderAsync(WorkOrderId, useCache: true);

            // Spare is created after the work order is loaded, unless LoadState restored one;
            // setting it also builds the Validator. Throws if the work order has no Id.
            Spare ??= new WorkTaskSpare()
            {
                UserProfileConnectionId = WorkOrder.UserProfileConnectionId,
                ItemType = WorkTaskSpareItemType.StockItem,
                WorkOrderId = WorkOrder.Id.Value
            };
        }

        #endregion

        #region IStockItemWizardViewModel Members

        public IMvxAsyncCommand ShowErrorsCommand { get; }

        #endregion

        #region IMxpWizardStepViewModel Members

        public string  Title => AppResources.TitleAddStockItem;

        public bool CanStepNext()
        {
            var canStep = false;
            string message = null;

            // Only the step at CurrentStepIndex is checked. An index outside the three known steps
            // leaves canStep false with a null message.
            if (CurrentStepIndex == StockItemWizardStepRegistry.StepStockItemWizardWarehouse)
            {
                canStep = Warehouse != null;
                message = AppResources.CanStepNextWarehouseRequired;
            }
            else if (CurrentStepIndex == StockItemWizardStepRegistry.StepStockItemWizardStockItem)
            {
                canStep = StockItem != null;
                message = AppResources.CanStepNextStockItemRequired;
            }
            else if (CurrentStepIndex == StockItemWizardStepRegistry.StepStockItemWizardQuantityRequired)
            {
                // A null quantity compares as false, so null, 0 and negatives all block the last
                // step; for example, 2.5 passes.
                canStep = QuantityRequired > 0;
                message = AppResources.CanStepNextQuantityRequired;
            }

            if (canStep == false)
            {
                ShowToastAsync(message);
            }

            return canStep;
        }

        public bool CanStepPrevious()
        {
            // Going back is never blocked, and earlier choices stay until ClearLookupResult or a
            // new lookup replaces them.
            return true;
        }

        #endregion

        #region IMxpWizardViewModel Members

        public override string WizardTitle => AppResources.TitleAddStockItem;

        public override async void WizardStepErrorsOccured(int errorCount)
        {
            // Zero errors shows nothing; otherwise the count is formatted into the localized
            // message using the current UI culture.
            if (errorCount > 0)
            {
                await ShowToastAsync(string.Format(CultureInfo.CurrentUICulture, AppResources.WizardStepErrorsOccured, errorCount));
            }
        }

        #endregion

        #region Properties

        public IMvxCommand ClearLookupResultCommand { get; set; }

        public IMvxCommand LookupStockItemCommand { get; }

        public IMvxCommand LookupWarehouseCommand { get; }

        public double? QuantityRequired
        {
            get { return _quantityRequired; }
            set { SetProperty(ref _quantityRequired, value); }
        }

        public WorkTaskSpare Spare
        {
            get { return _spare; }

            set
            {
                // The validator is rebuilt only when the spare reference actually changes, and it
                // is cleared along with the spare. ShowErrorsAsync and OnCompleteWizardAsync
                // therefore rely on a spare having been set.
                if (SetProperty(ref _spare, value))
                {
                    if (_spare != null)
                    {
                        Validator = new BindableValidator(_spare, new TranslateErrorOptions(AppResources.ResourceManager));
                    }
                    else
                    {
                        Validator = null;
                    }
                }
            }
        }

        public StockItem StockItem
        {
            get { return _stockItem; }
            set
            {
                // Merge runs on every assignment, even when SetProperty reports no change, and is
                // skipped while Spare is null.
                SetProperty(ref _stockItem, value);
                Spare?.Merge(_stockItem);
            }
        }

        public string StockItemSearchPhrase
        {
            get { return _stockItemSearchPhrase; }
            set
            {
                // After a scan this flag is set, so the next assignment is swallowed: the flag is
                // reset and, with _barcodeTemp already cleared by OnScanCompleted, only a change
                // notification is raised and the scanned phrase stays.
                if (_isBusyBarcodeScan)
                {
                    _isBusyBarcodeScan = false;

                    if (string.IsNullOrWhiteSpace(_barcodeTemp))
                    {
                        OnPropertyChanged(nameof(StockItemSearchPhrase), false);
                        return;
                    }

                    // If _barcodeTemp still holds a value, it replaces the incoming value.
                    SetProperty(ref _stockItemSearchPhrase, _barcodeTemp);

                    _barcodeTemp = null;
                    return;
                }

                SetProperty(ref _stockItemSearchPhrase, value);
            }
        }

        public LookupWarehouse Warehouse
        {
            get { return _warehouse; }
            // Like StockItem, the warehouse is merged into Spare on each assignment while a spare
            // exists.
            set { SetProperty(ref _warehouse, value); Spare?.Merge(_warehouse); }
        }

        public string WareHouseSearchPhrase
        {
            get { return _wareHouseSearchPhrase; }
            set { SetProperty(ref _wareHouseSearchPhrase, value); }
        }

        public WorkOrder WorkOrder
        {
            get { return _workOrder; }
            set { SetProperty(ref _workOrder, value); }
        }

        #endregion

        public IAppPermissions AppPermissions { get; }

        public string BarcodeScanned { get; set; }

        public IMvxCommand ScanBarcodeCommand { get; set; }

        /// <summary>
        /// Set only by Initialise and LoadState, and read by StartAsync to fetch the work order.
        /// </summary>
        public int WorkOrderId { get; private set; }

        #region Overrides

        protected override NavigationRequest OnClose()
        {
            return new GoBackNavigationRequest("StockItemWizard");
        }

        protected override async Task OnCompleteWizardAsync()
        {
            ChangePresentation(new HideKeyboardHint(this));

            // A null quantity is stored as 0.
            Spare.QuantityRequired = this.QuantityRequired.GetValueOrDefault();

            var systemOptions = await FetchSystemOptions(Spare.UserProfileConnectionId);

            // A null result ends completion with nothing saved, beyond any alert
            // FetchSystemOptions already showed.
            if (systemOptions == null)
            {
                return;
            }

            // if QuantityApproved not required set to required
            if (systemOptions.UseMaterialManager.Value == false)
            {
                if (systemOptions.UseRequisitions.Value == false)
                {
                    Spare.QuantityApproved = Spare.QuantityRequired.GetValueOrDefault();
                }
            }

            // Validation runs against the same Spare object the validator was built on, so it
            // includes the quantity and merge changes made above.
            var results = Validator.Validate();

            if (results.IsValid())
            {
                // Save errors are appended to the validation results, so a single check and one
                // alert cover both.
                results.AddRange(await _offlineStore.WorkTaskSpares.SaveWorkTaskSpareOfflineChangeAsync(Spare));

                if (results.IsValid())
                {
                    await Mxp.Insights.Track("AddStockItemWizardCompleted");

                    ShowToast(AppResources.WorkTaskSpareCreated);
                    Close();
                }
            }

            // This runs for validation failures and save failures alike; the wizard stays open,
            // with all messages shown in one alert.
            if (!results.IsValid())
            {
                await ShowAlertAsync(results.ToStringWithLineFeeds(), AlertSeverity.Error);
            }
        }

        protected override void OnCurrentStepIndexChanged()
        {
        }

        #endregion

        #region Private Methods

        private void ClearLookupResult()
        {
            // Clearing at the warehouse step also clears the stock item and quantity, because the
            // stock item lookup is scoped to the warehouse's ServerId. At the stock item step only
            // the later choices are cleared, and at the quantity step nothing is cleared.
            if (CurrentStepIndex == StockItemWizardStepRegistry.StepStockItemWizardWarehouse)
            {
                WareHouseSearchPhrase = null;
                Warehouse = null;
                StockItemSearchPhrase = null;
                StockItem = null;
                QuantityRequired = null;
            }
            else if (CurrentStepIndex == StockItemWizardStepRegistry.StepStockItemWizardStockItem)
            {
                StockItemSearchPhrase = null;
                StockItem = null;
                QuantityRequired = null;
            }
        }

        private async Task<SystemOptions> FetchSystemOptions(int userProfileConnectionId)
        {
            var fetchResults = new Notification();
            var systemOptions = await _offlineStore.Settings.FetchSystemOptionsAsync(userProfileConnectionId, fetchResults);

            // Problems are collected in fetchResults and shown as an alert, but whatever
            // FetchSystemOptionsAsync returned is still passed back.
            if (!fetchResults.IsValid())
            {
                await ShowAlertAsync("SystemOptions fetch error:" + fetchResults, AlertSeverity.Error);
            }

            return systemOptions;
        }

        private async void LookupScannedStockItem(string searchPhrase)
        {
            // Does nothing without a phrase or a chosen warehouse, since the lookup is scoped to
            // that warehouse.
            if (string.IsNullOrWhiteSpace(searchPhrase))
            {
                return;
            }

            if (Warehouse == null)
            {
                return;
            }

            var handler = Mxp.IoC.Resolve<IStockItemListLookupHandler>();

            var criteria = new StockItemLookupCriteria(searchPhrase, WorkOrder.ServerId.GetValueOrDefault(), Warehouse.ServerId);
            // Taking at most two results is enough to tell a unique match from several.
            var options = new LookupOptions(new LookupPageSettings(take: 2));

            var context = new StockItemLookupContext("StockItemListLookup", AppResources.TitleStockitems, true, criteria, options)
            {
                Operation = new WorkManagerOperation(Mxp.App.State().ActiveUserProfileConnection.ToWorkManagerContext())
            };

            var result = await handler?.LookupCommand?.ExecuteAsync(context);

            // A single result whose Code equals the phrase, ignoring case, is selected directly:
            // scanning ab12 with one hit coded AB12 selects it. Two hits, no hits, an invalid
            // result or a differing code open the lookup screen instead.
            if (result != null && result.IsValid() && result.Items.Count == 1)
            {
                if (result.Items[0]?.StockItem?.Code != null && string.Equals(result.Items[0].StockItem.Code, searchPhrase, StringComparison.InvariantCultureIgnoreCase))
                {
                    StockItem = result.Items[0].StockItem;
                }
                else
                {
                    LookupStockItem();
                }
            }
            else
            {
                LookupStockItem();
            }
        }

        private void LookupStockItem()
        {
            // Subscribing before navigating means the lookup screen's completion event is caught;
            // the handler disposes the token.
            _stockItemLookupCompletedToken = Mxp.Messenger.SubscribeOnMainThread<StockItemLookupCompletedEvent>(OnStockItemLookupCompleted);
            _appNavigationService.ShowStockItemLookup(StockItemSearchPhrase, WorkOrder.ServerId.GetValueOrDefault(), Warehouse.ServerId);
        }

        private void LookupWarehouse()
        {
            _warehouseLookupCompletedToken = Mxp.Messenger.SubscribeOnMainThread<WarehouseLookupCompletedEvent>(OnWarehouseLookupCompletedToken);
            _appNavigationService.ShowWarehouseLookup(WareHouseSearchPhrase, WorkOrder.ServerId.GetValueOrDefault());
        }

        private void OnScanCompleted(ScanCompletedEvent @event)
        {
            // Disposing the token first means each scan subscription handles only one result.
            _scanCompletedToken?.Dispose();
            _scanCompletedToken = null;

            var barcodeValue = @event.Args.Barcode;

            // Order matters here: the phrase is set normally, then the flag is raised and
            // _barcodeTemp cleared, so the next StockItemSearchPhrase assignment is ignored
            // instead of replacing the barcode.
            _barcodeTemp = barcodeValue;
            StockItemSearchPhrase = barcodeValue;

            _isBusyBarcodeScan = true;
            _barcodeTemp = null;

            // LookupScannedStockItem is async void, so this returns before the lookup finishes.
            LookupScannedStockItem(barcodeValue);
        }

        private void OnStockItemLookupCompleted(StockItemLookupCompletedEvent @event)
        {
            _stockItemLookupCompletedToken.Dispose();
            // Storing the item merges it into Spare, then StepNextCommand advances the wizard
            // straight away.
            StockItem = @event.Args.Item;
            StepNextCommand.Execute(null);
        }

        private void OnWarehouseLookupCompletedToken(WarehouseLookupCompletedEvent @event)
        {
            _warehouseLookupCompletedToken.Dispose();
            Warehouse = @event.Args.Item;
            StepNextCommand.Execute(null);
        }

        private async Task ScanBarcodeAsync()
        {
            // Without camera permission the command does nothing.
            var canUseCamera = await AppPermissions.AllowUseCameraAsync();

            if (canUseCamera)
            {
                _scanCompletedToken = Mxp.Messenger.SubscribeOnMainThread<ScanCompletedEvent>(OnScanCompleted);
                Mxp.App.NavigationService().ShowBarcodeScanner(BarcodeFromType.StockItem);
            }
        }

        private async Task ShowErrorsAsync()
        {
            // Shows the validator's AllErrors entry, which needs Spare to be set so that Validator
            // is not null.
            await ShowErrorsAlertAsync(Validator["AllErrors"]);
        }

        private void ShowToast(string message)
        {
            // Starts the toast without awaiting it.
            ShowToastAsync(message);
        }

        #endregion
    }
}
