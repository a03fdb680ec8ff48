/*
 * Drives a four-step wizard that builds a WorkTaskSpare for a work order, either as a direct
 * purchase item or as a contractor item. Initialise or LoadState supply the work order id and the
 * contractor flag. StartAsync fetches the work order and creates the spare if none was restored,
 * and the setters for supplier, unit of measurement and unit price merge each value into that
 * spare. CanStepNext checks each step and shows a toast when it blocks. The supplier and unit
 * lookups return their results through messenger events. On completion the wizard reads the system
 * options, validates the spare, saves it offline and closes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Hints;
using VelnoVel.Mobile.Core.Models;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.Notifications.Alerts;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using MvvmCross.Commands;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class DirectPurchaseItemWizardViewModel : MxpWizardViewModel, IDirectPurchaseItemWizardViewModel
    {
        private readonly IAppNavigationService _appNavigationService;
        private readonly IOfflineStore _offlineStore;
        private double? _quantityRequired;
        private WorkTaskSpare _spare;
        private LookupSupplier _supplier;
        private MvvmCross.Plugin.Messenger.MvxSubscriptionToken _supplierLookupCompletedToken;
        private string _supplierSearchPhrase;
        private LookupUnitOfMeasurement _unitOfMeasurement;
        private MvvmCross.Plugin.Messenger.MvxSubscriptionToken _unitOfMeasurementLookupCompletedToken;
        private string _unitOfMeasurementSearchPhrase;
        private decimal? _unitPrice;
        private WorkOrder _workOrder;
        private int _workOrderId;

        /// <summary>
        /// The base receives a new step registry, so CurrentStepIndex values match the registry's
        /// step constants.
        /// </summary>
        public DirectPurchaseItemWizardViewModel(IOfflineStore offlineStore,
            IAppNavigationService appNavigationService)
            : base(new DirectPurchaseItemWizardStepRegistry())
        {
            _offlineStore = offlineStore;
            _appNavigationService = appNavigationService;
            LookupSupplierCommand = new MvxCommand(LookupSupplier);
            ClearLookupResultCommand = new MvxCommand(ClearLookupResult);
            LookupUnitOfMeasurementCommand = new MvxCommand(LookupUnitOfMeasurement);
            ShowErrorsCommand = new MvxAsyncCommand(ShowErrorsAsync);
        }

        public IMvxCommand ClearLookupResultCommand { get; set; }
        public IMvxCommand LookupUnitOfMeasurementCommand { get; set; }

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
                // The validator is rebuilt only when the spare reference changes, and a null spare
                // clears it. OnCompleteWizardAsync and ShowErrorsAsync therefore depend on Spare
                // having been set.
                if (SetProperty(ref _spare, value))
                    if (_spare != null)
                        Validator = new BindableValidator(_spare,
                            new TranslateErrorOptions(Resources.AppResources.ResourceManager));
                    else
                        Validator = null;
            }
        }

        public LookupSupplier Supplier
        {
            get { return _supplier; }
            set
            {
                SetProperty(ref _supplier, value);
                // The result of SetProperty is ignored, so the merge runs even when the value is
                // unchanged or null. A supplier set while Spare is null stays only in the view
                // model.
                if (Spare != null)
                    Spare.Merge(_supplier);
            }
        }

        public decimal? UnitPrice
        {
            get { return _unitPrice; }
            set
            {
                SetProperty(ref _unitPrice, value);
                // With no spare the price is kept only here. StartAsync does not apply it to a
                // spare it creates later.
                if (Spare != null) Spare.UnitPrice = _unitPrice;
            }
        }

        public WorkOrder WorkOrder
        {
            get { return _workOrder; }
            set
            {
                SetProperty(ref _workOrder, value);
            }
        }

        public override void Initialise(IMxpBundle parameters)
        {
            base.Initialise(parameters);
            // A missing id reads as 0, and StartAsync passes that value straight to the work order
            // fetch.
            _workOrderId = parameters.Read("WorkOrderId", 0);
            IsContractorItemWizard = parameters.Read("IsContractorItemWizard", false);
        }

        public override void LoadState(IMxpBundle state)
        {
            base.LoadState(state);
            _workOrderId = state.Read("WorkOrderId", 0);
            // Spare is restored before Supplier and UnitPrice, so those setters merge the restored
            // values into the restored spare.
            Spare = state.Read("WorkTaskSpare", (WorkTaskSpare) null);
            Supplier = state.Read("Supplier", (LookupSupplier) null);
            QuantityRequired = state.Read("QuantityRequired", (double?) null);
            // The unit price is kept under the key "ItemCost". The keys here and in SaveState must
            // stay identical.
            UnitPrice = state.Read("ItemCost", (decimal?) null);
            SupplierSearchPhrase = state.Read("SupplierSearchPhrase",(string)null);
            UnitOfMeasurementSearchPhrase = state.Read("UnitOfMeasurementSearchPhrase", (string)null);
            IsContractorItemWizard = state.Read("IsContractorItemWizard", false);
        }

        public override void SaveState(IMxpBundle state)
        {
            base.SaveState(state);
            state.Write("WorkOrderId", _workOrderId);
            state.Write("WorkTaskSpare", Spare);
            state.Write("Supplier", Supplier);
            state.Write("QuantityRequired", QuantityRequired);
            state.Write("ItemCost", UnitPrice);
            state.Write("SupplierSearchPhrase", SupplierSearchPhrase);
            state.Write("UnitOfMeasurementSearchPhrase", UnitOfMeasurementSearchPhrase);
            state.Write("IsContractorItemWizard", IsContractorItemWizard);
        }

        public override async Task StartAsync()
        {
            // The work order may come from the cache. A new spare needs it to be non-null and to
            // have an Id, because Id.Value is read.
            WorkOrder =
                await _offlineStore.WorkOrders.FetchWorkOrderAsync(_workOrderId, useCache: true);
            // A fresh spare is created only when LoadState did not restore one.
            if (Spare == null)
            Spare = new WorkTaskSpare
            {
                UserProfileConnectionId = WorkOrder.UserProfileConnectionId,
                ItemType = IsContractorItemWizard
                    ? WorkTaskSpareItemType.ContractorItem
                    : WorkTaskSpareItemType.DirectPurchaseItem,
                WorkOrderId = WorkOrder.Id.Value
            };
        }

        public IMvxAsyncCommand ShowErrorsCommand { get; }

        public string Title
        {
            get
            {
                return IsContractorItemWizard ? Resources.AppResources.TitleAddContractorItem:Resources.AppResources.TitleAddDirectPurchase;
            }
        }

        /// <summary>
        /// Only the current step's rule is checked. For example, on step 2 with QuantityRequired
        /// null or 0, the lifted comparison `&gt; 0` is false, so the quantity toast appears and
        /// false is returned. The item cost step returns true without a toast.
        /// </summary>
        public bool CanStepNext()
        {
            var canStepNext = false;
            string notCanStepNextMessage = null;
            if (CurrentStepIndex == DirectPurchaseItemWizardStepRegistry.StepDirectPurchaseItemWizardDescription)
            {
                // Spare must already exist here, because its ItemDescription is read directly.
                canStepNext = !string.IsNullOrEmpty(Spare.ItemDescription);
                notCanStepNextMessage = Resources.AppResources.CanStepNextDirectPurchaseDescriptionRequired;
            }
            else if (CurrentStepIndex == DirectPurchaseItemWizardStepRegistry.StepDirectPurchaseItemWizardSupplier)
            {
                canStepNext = Supplier != null;
                notCanStepNextMessage = Resources.AppResources.CanStepNextSupplierRequired;
            }
            else if (CurrentStepIndex == DirectPurchaseItemWizardStepRegistry.StepDirectPurchaseItemWizardQuantityRequired)
            {
                canStepNext = _quantityRequired > 0;
                notCanStepNextMessage = Resources.AppResources.CanStepNextQuantityRequired;
            }
            else if (CurrentStepIndex == DirectPurchaseItemWizardStepRegistry.StepDirectPurchaseItemWizardItemCost)
                return true;

            if (!canStepNext)
            {
                // The toast task is not awaited, so the method returns at once.
                ShowToastAsync(notCanStepNextMessage);
            }

            return canStepNext;
        }

        public bool CanStepPrevious() => true;

        public override string WizardTitle
        {
            get { return Title; }
        }

        /// <summary>
        /// Only a positive error count produces a toast, with the count formatted into the message
        /// by the current UI culture.
        /// </summary>
        public override async void WizardStepErrorsOccured(int errorCount)
        {
            if (errorCount > 0)
                await ShowToastAsync(string.Format(CultureInfo.CurrentUICulture,
                    Resources.AppResources.WizardStepErrorsOccured, errorCount));
        }

        public bool IsContractorItemWizard { get; set; }

        public IMvxCommand LookupSupplierCommand { get; }

        public string SupplierSearchPhrase
        {
            get { return _supplierSearchPhrase; }
            set { SetProperty(ref _supplierSearchPhrase, value); }
        }

        public LookupUnitOfMeasurement UnitOfMeasurement
        {
            get { return _unitOfMeasurement; }
            set {
                SetProperty(ref _unitOfMeasurement, value); 
                if (Spare != null) Spare.Merge(_unitOfMeasurement);
            }
        }

        public string UnitOfMeasurementSearchPhrase
        {
            get { return _unitOfMeasurementSearchPhrase; }
            set { SetProperty(ref _unitOfMeasurementSearchPhrase, value); }
        }

        public int WorkOrderId
        {
            get { return _workOrderId; }
            set => SetProperty(ref _workOrderId, value);
        }

        protected override NavigationRequest OnClose() =>
            new GoBackNavigationRequest("DirectPurchaseItemWizard");

        /// <summary>
        /// The keyboard is hidden first. A null QuantityRequired is stored as 0.
        /// </summary>
        protected override async Task OnCompleteWizardAsync()
        {
            ChangePresentation(new HideKeyboardHint(this));
            Spare.QuantityRequired = QuantityRequired.GetValueOrDefault();
            var systemOptions = await FetchSystemOptions(Spare.UserProfileConnectionId);
            // The fetch helper has already shown an alert, so the method stops here without
            // saving.
            if (systemOptions == null)
                return;
            // Both flags are read with .Value, so each must be set. When neither feature is in
            // use, the approved quantity equals the required quantity, for example 5 required
            // gives 5 approved.
            if (!systemOptions.UseMaterialManager.Value && !systemOptions.UseRequisitions.Value)
                Spare.QuantityApproved = Spare.QuantityRequired.GetValueOrDefault();
            var results = Validator.Validate();
            if (results.IsValid())
            {
                // Save errors are appended to the validation results, so the alert below can list
                // both kinds together.
                results.AddRange(await _offlineStore.WorkTaskSpares.SaveWorkTaskSpareOfflineChangeAsync(Spare));
                if (results.IsValid())
                {
                    ShowToast(Resources.AppResources.WorkTaskSpareCreated);
                    // The wizard closes only when validation and the offline save both succeed.
                    Close();
                }
            }

            if (!results.IsValid())
                await
                    ShowAlertAsync(GeneralExtensions.ToStringWithLineFeeds(results),
                        AlertSeverity.Error);
        }

        /// <summary>
        /// A step change needs no extra work in this wizard.
        /// </summary>
        protected override void OnCurrentStepIndexChanged()
        {
        }

        /// <summary>
        /// The command acts only on the supplier step and does nothing on any other step.
        /// </summary>
        private void ClearLookupResult()
        {
            if (CurrentStepIndex == DirectPurchaseItemWizardStepRegistry.StepDirectPurchaseItemWizardSupplier)
            {
                SupplierSearchPhrase = null;
                Supplier = null;
            }
        }

        /// <summary>
        /// Fetch errors are collected in a local Notification instead of being thrown, and are
        /// shown as one error alert behind a fixed label.
        /// </summary>
        private async Task<SystemOptions> FetchSystemOptions(int userProfileConnectionId)
        {
            var fetchResults = new VelnoVel.Core.Notification();
            var systemOptions =
                await _offlineStore.Settings.FetchSystemOptionsAsync(userProfileConnectionId, fetchResults);
            // A failed fetch still returns whatever the store produced, which is null; the caller
            // then stops.
            if (!fetchResults.IsValid())
                await ShowAlertAsync("SystemOptions fetch error:" + fetchResults, AlertSeverity.Error);
            return systemOptions;
        }

        private void LookupSupplier()
        {
            // The token is kept in a field so that the handler can dispose it, which ends the
            // subscription after the first completion event.
            _supplierLookupCompletedToken = Mxp.Messenger.SubscribeOnMainThread<SupplierLookupCompletedEvent>(
                OnSupplierLookupCompletedToken);
            // A work order without a server id is sent as 0. WorkOrder must already have been
            // loaded by StartAsync.
            _appNavigationService.ShowSupplierLookup(SupplierSearchPhrase, WorkOrder.ServerId.GetValueOrDefault());
        }

        private void LookupUnitOfMeasurement()
        {
            _unitOfMeasurementLookupCompletedToken =
                Mxp.Messenger.SubscribeOnMainThread<UnitOfMeasurementLookupCompletedEvent>(
                    OnUnitOfMeasurementLookupCompletedToken);
            _appNavigationService.ShowUnitOfMeasurementLookup(UnitOfMeasurementSearchPhrase, WorkOrder.ServerId.GetValueOrDefault());
        }

        private void OnSupplierLookupCompletedToken(SupplierLookupCompletedEvent @event)
        {
            // Disposing first stops any later events from reaching this handler. The wizard then
            // moves to the next step with the chosen supplier.
            _supplierLookupCompletedToken.Dispose();
            Supplier = @event.Args.Item;
            StepNextCommand.Execute();
        }

        private void OnUnitOfMeasurementLookupCompletedToken(UnitOfMeasurementLookupCompletedEvent @event)
        {
            _unitOfMeasurementLookupCompletedToken.Dispose();
            // Unlike the supplier lookup, a unit of measurement result does not advance the
            // wizard.
            UnitOfMeasurement = @event.Args.Item;
        }

        private async Task ShowErrorsAsync()
        {
            // The validator's combined error text is read from its "AllErrors" entry.
            await ShowErrorsAlertAsync(Validator["AllErrors"]);
        }

        private void ShowToast(string message)
        {
            // The returned task is discarded, so the toast runs without being awaited.
            ShowToastAsync(message);
        }
    }
}
