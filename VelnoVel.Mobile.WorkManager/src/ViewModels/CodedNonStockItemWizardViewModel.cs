/*
 * Drives a wizard that adds a coded non-stock item spare to a work order, collecting warehouse,
 * item, supplier, quantity and cost step by step. StartAsync loads the work order and creates a
 * WorkTaskSpare unless LoadState restored one. The Warehouse, Supplier and CodedNonStockItem
 * setters merge each choice into that spare, and OnCompleteWizardAsync copies quantity and cost,
 * validates and saves it offline. Each lookup subscribes to a messenger event before navigating,
 * and its handler disposes the subscription, stores the pick and advances. A barcode scan fills
 * the item search phrase and tries a direct match before falling back to the lookup screen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Hints;
using VelnoVel.Mobile.Core.Models;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class CodedNonStockItemWizardViewModel : MxpWizardViewModel, ICodedNonStockItemWizardViewModel
    {
        private readonly IAppNavigationService _appNavigationService;
        /// <summary>
        /// Holds a scanned barcode only while OnScanCompleted writes the search phrase; it is null
        /// again before the setter's busy branch reads it.
        /// </summary>
        private string _barcodeTemp;
        private LookupCodedNonStockItem _codedNonStockItem;
        /// <summary>
        /// Kept so the completion handler can dispose the subscription after one result; each new
        /// lookup overwrites it with a fresh subscription.
        /// </summary>
        private MvxSubscriptionToken _codedNonStockItemLookupCompletedToken;
        private string _codedNonStockItemSearchPhrase;
        /// <summary>
        /// Set after a scan so the next write to CodedNonStockItemSearchPhrase, whatever its value,
        /// is absorbed by the setter.
        /// </summary>
        private bool _isBusyBarcodeScan;
        private decimal? _itemCost;
        private readonly IOfflineStore _offlineStore;
        private double? _quantityRequired;
        private MvxSubscriptionToken _scanCompletedToken;
        private WorkTaskSpare _spare;
        private LookupSupplier _supplier;
        private MvxSubscriptionToken _supplierLookupCompletedToken;
        private string _supplierSearchPhrase;
        private LookupWarehouse _warehouse;
        private MvxSubscriptionToken _warehouseLookupCompletedToken;
        private string _wareHouseSearchPhrase;
        private WorkOrder _workOrder;

        public CodedNonStockItemWizardViewModel(
            IOfflineStore offlineStore,
            IAppNavigationService appNavigationService,
            IAppPermissions appPermissions)
            : base(new CodedNonStockItemWizardStepRegistry())
        {
            _offlineStore = offlineStore;
            _appNavigationService = appNavigationService;
            // The lookup commands read WorkOrder.ServerId, so they rely on StartAsync having
            // loaded the work order.
            LookupWarehouseCommand = new MvxCommand(LookupWarehouse);
            LookupSupplierCommand = new MvxCommand(LookupSupplier);
            LookupCodedNonStockItemCommand = new MvxCommand(LookupCodedNonStockItem);
            ClearLookupResultCommand = new MvxCommand(ClearLookupResult);
            ShowErrorsCommand = new MvxAsyncCommand(ShowErrorsAsync);
            ScanBarcodeCommand = new MvxAsyncCommand(ScanBarcodeAsync);
            AppPermissions = appPermissions;
        }

        public IMvxCommand ClearLookupResultCommand { get; set; }

        public LookupCodedNonStockItem CodedNonStockItem
        {
            get => _codedNonStockItem;
            set
            {
                // SetProperty returns true only when the value changes, so Merge runs once per new
                // item and not at all while Spare is null.
                if (SetProperty(ref _codedNonStockItem, value))
                {
                    Spare?.Merge(_codedNonStockItem);
                }
            }
        }

        public string CodedNonStockItemSearchPhrase
        {
            get => _codedNonStockItemSearchPhrase;
            set
            {
                // With the busy flag set the incoming value is ignored: the flag is cleared and,
                // since _barcodeTemp is null by then, only a change notification is raised so
                // bindings re-read the kept phrase.
                if (_isBusyBarcodeScan)
                {
                    _isBusyBarcodeScan = false;
                    if (string.IsNullOrWhiteSpace(_barcodeTemp))
                    {
                        OnPropertyChanged(() => CodedNonStockItemSearchPhrase);
                        return;
                    }

                    SetProperty(ref _codedNonStockItemSearchPhrase, _barcodeTemp);
                    _barcodeTemp = null;
                    return;
                }

                SetProperty(ref _codedNonStockItemSearchPhrase, value);
            }
        }

        public decimal? ItemCost
        {
            get => _itemCost;
            set => SetProperty(ref _itemCost, value);
        }

        public IMvxCommand LookupCodedNonStockItemCommand { get; }

        public IMvxCommand LookupSupplierCommand { get; }

        public IMvxCommand LookupWarehouseCommand { get; }

        public double? QuantityRequired
        {
            get => _quantityRequired;
            set => SetProperty(ref _quantityRequired, value);
        }

        public WorkTaskSpare Spare
        {
            get => _spare;
            set
            {
                if (SetProperty(ref _spare, value))
                {
                    if (_spare != null)
                    {
                        // A new validator is built for every new spare, so validation in
                        // OnCompleteWizardAsync and ShowErrorsAsync reads the current spare;
                        // clearing Spare clears the validator too.
                        Validator = new BindableValidator(_spare, new TranslateErrorOptions(AppResources.ResourceManager));
                    }
                    else
                    {
                        Validator = null;
                    }
                }
            }
        }

        public LookupSupplier Supplier
        {
            get => _supplier;
            set
            {
                if (SetProperty(ref _supplier, value))
                {
                    Spare?.Merge(_supplier);
                }
            }
        }

        public LookupWarehouse Warehouse
        {
            get => _warehouse;
            set
            {
                if (SetProperty(ref _warehouse, value))
                {
                    Spare?.Merge(_warehouse);
                }
            }
        }

        public string WareHouseSearchPhrase
        {
            get => _wareHouseSearchPhrase;
            set => SetProperty(ref _wareHouseSearchPhrase, value);
        }

        public WorkOrder WorkOrder
        {
            get => _workOrder;
            set => SetProperty(ref _workOrder, value);
        }

        public override void Initialise(IMxpBundle parameters)
        {
            base.Initialise(parameters);
            // Only the work order id comes from navigation parameters, defaulting to 0 when
            // missing; the order itself is fetched in StartAsync.
            WorkOrderId = parameters.Read<int>(Constants.State.WorkOrderId, 0);
        }

        public override void LoadState(IMxpBundle state)
        {
            base.LoadState(state);
            WorkOrderId = state.Read(Constants.State.WorkOrderId, 0);
            // Spare is restored before Warehouse, Supplier and CodedNonStockItem so their setters
            // merge the restored picks into the restored spare instead of skipping a null one.
            Spare = state.Read<WorkTaskSpare>(Constants.State.WorkTaskSpare);
            Warehouse = state.Read<LookupWarehouse>(Constants.State.Warehouse);
            Supplier = state.Read<LookupSupplier>(Constants.State.Supplier);
            QuantityRequired = state.Read<double?>(Constants.State.QuantityRequired);
            ItemCost = state.Read<decimal?>(Constants.State.ItemCost);
            WareHouseSearchPhrase = state.Read<string>(Constants.State.WarehouseSearchPhrase);
            SupplierSearchPhrase = state.Read<string>(Constants.State.SupplierSearchPhrase);
            CodedNonStockItem = state.Read<LookupCodedNonStockItem>(Constants.State.CodedNonStockItem);
            CodedNonStockItemSearchPhrase =
                state.Read<string>(Constants.State.CodedNonStockItemSearchPhrase);
        }

        public override void SaveState(IMxpBundle state)
        {
            base.SaveState(state);
            // Writes the same keys LoadState reads; a value added to one method needs its key in
            // the other.
            state.Write(Constants.State.WorkOrderId, WorkOrderId);
            state.Write(Constants.State.WorkTaskSpare, Spare);
            state.Write(Constants.State.Warehouse, Warehouse);
            state.Write(Constants.State.Supplier, Supplier);
            state.Write(Constants.State.QuantityRequired, QuantityRequired);
            state.Write(Constants.State.ItemCost, ItemCost);
            state.Write(Constants.State.WarehouseSearchPhrase, WareHouseSearchPhrase);
            state.Write(Constants.State.SupplierSearchPhrase, SupplierSearchPhrase);
            state.Write(Constants.State.CodedNonStockItem, CodedNonStockItem);
            state.Write(Constants.State.CodedNonStockItemSearchPhrase, CodedNonStockItemSearchPhrase);
        }

        /// <summary>
        /// Builds a fresh spare typed as a coded non-stock item unless LoadState restored one;
        /// WorkOrder.Id.Value throws if the fetched order has no id.
        /// </summary>
        public override async Task StartAsync()
        {
            // Runs on every start, so WorkOrder is refetched even after LoadState, while a
            // restored Spare is kept by the null-coalescing assignment below.
            WorkOrder = await _offlineStore.WorkOrders.FetchWorkOrderAsync(WorkOrderId, true);

            Spare ??= new WorkTaskSpare
            {
                UserProfileConnectionId = WorkOrder.UserProfileConnectionId,
                ItemType = WorkTaskSpareItemType.CodedNonStockItem,
                WorkOrderId = WorkOrder.Id.Value
            };
        }

        public IMvxAsyncCommand ShowErrorsCommand { get; }

        public string Title => AppResources.TitleAddCodedNonStockItem;

        /// <summary>
        /// Checks that the current step has its value, and when it does not, fires the step's
        /// message as a toast without awaiting it.
        /// </summary>
        public bool CanStepNext()
        {
            var canNext = false;
            string message = null;

            if (CurrentStepIndex == CodedNonStockItemWizardStepRegistry.StepCodedNonStockItemWizardWarehouse)
            {
                canNext = Warehouse != null;
                message = AppResources.CanStepNextWarehouseRequired;
            }
            else if (CurrentStepIndex ==
                     CodedNonStockItemWizardStepRegistry.StepCodedNonStockItemWizardCodedNonStockItem)
            {
                canNext = CodedNonStockItem != null;
                message = AppResources.CanStepNextStockItemRequired;
            }
            else if (CurrentStepIndex == CodedNonStockItemWizardStepRegistry.StepCodedNonStockItemWizardSupplier)
            {
                canNext = Supplier != null;
                message = AppResources.CanStepNextSupplierRequired;
            }
            else if (CurrentStepIndex ==
                     CodedNonStockItemWizardStepRegistry.StepCodedNonStockItemWizardQuantityRequired)
            {
                // A null quantity compares false, so it blocks like zero: 0 or null fails, 0.5
                // passes.
                canNext = QuantityRequired > 0;
                message = AppResources.CanStepNextQuantityRequired;
            }
            else if (CurrentStepIndex == CodedNonStockItemWizardStepRegistry.StepCodedNonStockItemWizardItemCost)
            {
                // The cost step is optional and returns early with no toast; an index matching no
                // step falls through with canNext still false.
                return true;
            }

            if (!canNext)
            {
                _ = ShowToastAsync(message);
            }

            return canNext;
        }

        public bool CanStepPrevious() => true;

        public override string WizardTitle => Title;

        /// <summary>
        /// Zero errors shows nothing; otherwise the count is formatted into the message with the
        /// current UI culture, for example 3.
        /// </summary>
        public override async void WizardStepErrorsOccured(int errorCount)
        {
            if (errorCount > 0)
            {
                await ShowToastAsync(
                    string.Format(CultureInfo.CurrentUICulture, AppResources.WizardStepErrorsOccured, errorCount));
            }
        }

        public IAppPermissions AppPermissions { get; }

        public string BarcodeScanned { get; set; }

        public IMvxCommand ScanBarcodeCommand { get; set; }

        public string SupplierSearchPhrase
        {
            get => _supplierSearchPhrase;
            set => SetProperty(ref _supplierSearchPhrase, value);
        }

        public int WorkOrderId { get; private set; }

        protected override NavigationRequest OnClose()
        {
            return new GoBackNavigationRequest(Constants.Navigation.CodedNonStockItemWizard);
        }

        protected override async Task OnCompleteWizardAsync()
        {
            // Hides the keyboard, then copies the step values into the spare, storing a missing
            // quantity or cost as zero.
            ChangePresentation(new HideKeyboardHint(this));
            Spare.QuantityRequired = QuantityRequired ?? new double();
            Spare.UnitPrice = ItemCost ?? new decimal();
            // Options are read for the spare's user profile connection, which StartAsync took from
            // the work order.
            var systemOptions = await FetchSystemOptions(Spare.UserProfileConnectionId);
            // When the options fetch returns nothing the alert has already been shown, so
            // completion stops; an unset option counts as off.
            if (systemOptions == null)
            {
                return;
            }

            // Approval is copied only when neither option is true, e.g. requested 3 with both
            // options off or unset gives approved 3; if either is true QuantityApproved is left as
            // is.
            if (systemOptions.UseMaterialManager != true
                && systemOptions.UseRequisitions != true)
            {
                // Set approval details to equal request details
                Spare.QuantityApproved = Spare.QuantityRequired ?? new double();
            }

            // The offline save runs only after validation passes and its errors join the same
            // results, so the toast and Close happen only when both succeed, and errors from
            // either stage are shown once, one per line.
            var results = Validator.Validate();
            if (results.IsValid())
            {
                results.AddRange(await _offlineStore.WorkTaskSpares.SaveWorkTaskSpareOfflineChangeAsync(Spare));
                if (results.IsValid())
                {
                    ShowToast(AppResources.WorkTaskSpareCreated);
                    Close();
                }
            }

            if (!results.IsValid())
            {
                var errorMessage = $"{results.ToStringWithLineFeeds()}";
                await ShowAlertAsync(errorMessage, AlertSeverity.Error);
            }
        }

        protected override void OnCurrentStepIndexChanged()
        {
        }

        /// <summary>
        /// Clears the current step's pick with the picks that depend on it: clearing the warehouse
        /// also clears the item, because the item lookup is filtered by Warehouse.ServerId. Each
        /// branch resets QuantityRequired; the supplier branch leaves the item alone, and the
        /// quantity and cost steps clear nothing.
        /// </summary>
        private void ClearLookupResult()
        {
            if (CurrentStepIndex == CodedNonStockItemWizardStepRegistry.StepCodedNonStockItemWizardWarehouse)
            {
                WareHouseSearchPhrase = null;
                Warehouse = null;
                CodedNonStockItemSearchPhrase = null;
                CodedNonStockItem = null;
                QuantityRequired = null;
            }
            else if (CurrentStepIndex ==
                     CodedNonStockItemWizardStepRegistry.StepCodedNonStockItemWizardCodedNonStockItem)
            {
                CodedNonStockItemSearchPhrase = null;
                CodedNonStockItem = null;
                QuantityRequired = null;
            }
            else if (CurrentStepIndex == CodedNonStockItemWizardStepRegistry.StepCodedNonStockItemWizardSupplier)
            {
                SupplierSearchPhrase = null;
                Supplier = null;
                QuantityRequired = null;
            }
        }

        /// <summary>
        /// Errors are gathered into a Notification passed to the store; when it holds any, an alert
        /// is awaited, but whatever the store returned is still handed back.
        /// </summary>
        private async Task<SystemOptions> FetchSystemOptions(int userProfileConnectionId)
        {
            var fetchResults = new Notification();
            var systemOptions =
                await _offlineStore.Settings.FetchSystemOptionsAsync(userProfileConnectionId, fetchResults);
            if (!fetchResults.IsValid())
            {
                await ShowAlertAsync($"SystemOptions fetch error:{fetchResults}", AlertSeverity.Error);
            }

            return systemOptions;
        }

        /// <summary>
        /// Subscribes before navigating so the result event has a handler; a missing work order
        /// server id is sent as 0, and Warehouse must already be set.
        /// </summary>
        private void LookupCodedNonStockItem()
        {
            _codedNonStockItemLookupCompletedToken =
                Mxp.Messenger.SubscribeOnMainThread<CodedNonStockItemLookupCompletedEvent>(
                    OnCodedNonStockItemLookupCompleted);
            _appNavigationService.ShowCodedNonStockItemLookup(CodedNonStockItemSearchPhrase, WorkOrder.ServerId.GetValueOrDefault(),
                Warehouse.ServerId);
        }

        /// <summary>
        /// Runs as async void from OnScanCompleted; a blank barcode does nothing.
        /// </summary>
        private async void LookupScannedCodedNonStockItem(string searchPhrase)
        {
            if (string.IsNullOrWhiteSpace(searchPhrase))
            {
                return;
            }

            // The list lookup handler is resolved from the container and its command run in place,
            // to test whether the barcode names a single item for this work order and warehouse.
            var handler =
                Mxp.IoC.Resolve<ICodedNonStockItemListLookupHandler>();
            var lookupCriteria =
                new CodedNonStockItemLookupCriteria(searchPhrase, WorkOrder.ServerId.GetValueOrDefault(), Warehouse.ServerId);
            var lookupOptions = new LookupOptions(new LookupPageSettings(0, 2));
            var context = new CodedNonStockItemLookupContext(
                Constants.Navigation.CodedNonStockItemListLookup,
                AppResources.TitleCodedNonStockitems,
                true,
                lookupCriteria,
                lookupOptions)
            {
                Operation =
                    new WorkManagerOperation(Mxp.App.State().ActiveUserProfileConnection.ToWorkManagerContext())
            };

            var result = await handler.LookupCommand.ExecuteAsync(context);
            // Only a valid result with exactly one item is taken: if its code equals the barcode
            // ignoring case, e.g. scan abc12 against code ABC12, it is selected without opening a
            // screen; a single item with another code selects nothing. Zero, several or an invalid
            // result opens the lookup screen, searching with the barcode.
            if (result?.IsValid() == true && result.Items.Count == 1)
            {
                if (result.Items[0]?.CodedNonStockItem?.Code != null
                    && string.Equals(result.Items[0].CodedNonStockItem.Code, searchPhrase,
                        StringComparison.InvariantCultureIgnoreCase))
                {
                    CodedNonStockItem = result.Items[0].CodedNonStockItem;
                    // The supplier comes from the item only when all three supplier fields are
                    // present, otherwise any earlier Supplier stays; unlike the lookup path, the
                    // step is not advanced here.
                    if (CodedNonStockItem is { SupplierServerId: { }, SupplierCode: { }, SupplierDescription: { } })
                    {
                        Supplier = new LookupSupplier
                        {
                            ServerId = CodedNonStockItem.SupplierServerId.Value,
                            Code = CodedNonStockItem.SupplierCode,
                            Description = CodedNonStockItem.SupplierDescription
                        };
                    }
                }
            }
            else
            {
                LookupCodedNonStockItem();
            }
        }

        private void LookupSupplier()
        {
            _supplierLookupCompletedToken =
                Mxp.Messenger.SubscribeOnMainThread<SupplierLookupCompletedEvent>(OnSupplierLookupCompletedToken);
            _appNavigationService.ShowSupplierLookup(SupplierSearchPhrase, WorkOrder.ServerId.GetValueOrDefault());
        }

        private void LookupWarehouse()
        {
            _warehouseLookupCompletedToken =
                Mxp.Messenger.SubscribeOnMainThread<WarehouseLookupCompletedEvent>(OnWarehouseLookupCompletedToken);
            _appNavigationService.ShowWarehouseLookup(WareHouseSearchPhrase, WorkOrder.ServerId.GetValueOrDefault());
        }

        private void OnCodedNonStockItemLookupCompleted(CodedNonStockItemLookupCompletedEvent @event)
        {
            // Disposing first stops later events of this type from reaching this handler; the
            // field keeps the disposed token.
            _codedNonStockItemLookupCompletedToken.Dispose();
            CodedNonStockItem = @event.Args.Item;
            // As in the scan path, the supplier is filled from the item only when all three
            // supplier fields are present.
            if (CodedNonStockItem is { SupplierServerId: { }, SupplierCode: { }, SupplierDescription: { } })
            {
                Supplier = new LookupSupplier
                {
                    ServerId = CodedNonStockItem.SupplierServerId.Value,
                    Code = CodedNonStockItem.SupplierCode,
                    Description = CodedNonStockItem.SupplierDescription
                };
            }
            StepNextCommand.Execute(null);
        }

        private void OnScanCompleted(ScanCompletedEvent @event)
        {
            _scanCompletedToken?.Dispose();
            _scanCompletedToken = null;
            var barcodeScanned = @event.Args.Barcode;
            // Order matters: the phrase is written while the busy flag is still false, so it is
            // stored directly; the flag is then set and the temp cleared, so the next write to the
            // phrase is absorbed and the scanned value survives.
            _barcodeTemp = barcodeScanned;
            CodedNonStockItemSearchPhrase = barcodeScanned;
            _isBusyBarcodeScan = true;
            _barcodeTemp = null;
            LookupScannedCodedNonStockItem(barcodeScanned);
        }

        private void OnSupplierLookupCompletedToken(SupplierLookupCompletedEvent @event)
        {
            _supplierLookupCompletedToken.Dispose();
            Supplier = @event.Args.Item;
            StepNextCommand.Execute(null);
        }

        private void OnWarehouseLookupCompletedToken(WarehouseLookupCompletedEvent @event)
        {
            // Setting Warehouse merges it into the spare before the wizard moves on to item
            // selection.
            _warehouseLookupCompletedToken.Dispose();
            Warehouse = @event.Args.Item;
            StepNextCommand.Execute(null);
        }

        private async Task ScanBarcodeAsync()
        {
            // Returns quietly when camera use is not allowed; otherwise subscribes before showing
            // the scanner so the scan result has a handler.
            var allow = await AppPermissions.AllowUseCameraAsync();
            if (!allow)
            {
                return;
            }

            _scanCompletedToken =
                Mxp.Messenger.SubscribeOnMainThread<ScanCompletedEvent>(OnScanCompleted);
            Mxp.App.NavigationService().ShowBarcodeScanner(BarcodeFromType.CodedNonStockItem);
        }

        private async Task ShowErrorsAsync()
        {
            // Shows the validator's entries under the AllErrors key in an alert; Validator is
            // built in the Spare setter.
            await ShowErrorsAlertAsync(Validator["AllErrors"]);
        }

        private void ShowToast(string message)
        {
            // Fire-and-forget wrapper so synchronous code can show a toast without awaiting it.
            _ = ShowToastAsync(message);
        }
    }
}
