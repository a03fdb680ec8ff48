/*
 * Lets the user supply a barcode by scanning, typing, or skipping with a reason, then publishes a
 * ScanCompletedEvent with the barcode, the skip reason and how the barcode was entered, and
 * closes. A device scan arrives as a BarcodeScanResultEvent on the subscription opened in
 * OnSubscribeEvents. A successful result unsubscribes and runs the same completion path as the
 * Next command. Completion first asks CanCompleteScanAsync, which calls the overridable
 * ValidateScanResult only when no skip reason is set, so subclasses can reject a barcode while
 * skips still pass. Skipping gathers a reason through the preconfigured-reasons command before
 * completing.
 */
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.Core.Models;
using static VelnoVel.Mobile.Core.Mxp;
using Mxp = VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Plugins.Barcode;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using WorkManagerResources = VelnoVel.Mobile.WorkManager.Resources.AppResources;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class BarcodeScanViewModel : MxpViewModel, IBarcodeScanViewModel
    {
        #region Fields

        private string _barcode;
        private BarcodeInputMethodType? _barcodeInputMethod;
        private MvxSubscriptionToken _scanToken;
        private string _skipReason;
        private int? _skipReasonId;
        private readonly ILookupPreconfiguredReasonsCommand _lookupReasonsCommand;

        #endregion

        /// <summary>
        /// Subclasses override this to give their own page title.
        /// </summary>
        public virtual string ScanTitle { get; } = WorkManagerResources.PageBarcodeScan;

        #region Properties

        public string Barcode
        {
            get => _barcode;
            set => SetProperty(ref _barcode, value);
        }

        public BarcodeFromType BarcodeFromType { get; set; }

        public string BottomText => WorkManagerResources.LabelScanBottom;

        /// <summary>
        /// Get-only with no initializer, so it is false here, and work order and task scans show
        /// the cannot-skip wording unless a subclass overrides it.
        /// </summary>
        public virtual bool CanSkipScan { get; }

        public BarcodeInputMethodType? BarcodeInputMethod
        {
            get => _barcodeInputMethod;
            set => SetProperty(ref _barcodeInputMethod, value);
        }

        public IMvxAsyncCommand CompleteScanCommand { get; set; }

        public int? SkipReasonId
        {
            get => _skipReasonId;
            set => SetProperty(ref _skipReasonId, value);
        }

        public string SkipReason
        {
            get => _skipReason;
            set => SetProperty(ref _skipReason, value);
        }

        public IMvxAsyncCommand SkipScanCommand { get; }

        public string TopText
        {
            get
            {
                switch (BarcodeFromType)
                {
                    case BarcodeFromType.WorkOrder:
                    case BarcodeFromType.Task:
                        // Work order and task scans share wording that differs only by whether
                        // skipping is allowed.
                        return CanSkipScan
                        ? WorkManagerResources.LabelScanTop
                        : WorkManagerResources.LabelScanTopCannotSkip;
                    case BarcodeFromType.StockItem:
                        return WorkManagerResources.StockItemBarcodeScanTopText;
                    case BarcodeFromType.CodedNonStockItem:
                        return WorkManagerResources.CodedNonStockItemBarcodeScanTopText;
                    default:
                        // Any other source type falls back to the plain scan text.
                        return WorkManagerResources.LabelScanTop;
                }
            }
        }

        #endregion

        #region Constructors

        public BarcodeScanViewModel(ILookupPreconfiguredReasonsCommand lookupReasonsCommand)
        {
            CompleteScanCommand = new MvxAsyncCommand(CompleteScanAsync);
            SkipScanCommand = new MvxAsyncCommand(SkipScanAsync);
            _lookupReasonsCommand = lookupReasonsCommand;
        }

        #endregion

        #region Methods

        public override void Initialise(IMxpBundle parameters)
        {
            base.Initialise(parameters);
            // When the bundle has no source type, the scan is treated as a work order scan.
            BarcodeFromType = parameters.Read("BarcodeFromType", BarcodeFromType.WorkOrder);
        }

        public override void LoadState(IMxpBundle state)
        {
            base.LoadState(state);
            // Keys must stay in step with SaveState; note that the input method key is spelled
            // "BarCodeInputMethod" in both places.
            Barcode = state.Read("ScanBarcode", default(string));
            SkipReason = state.Read("ScanSkipReason", default(string));
            SkipReasonId = state.Read("ScanSkipReasonId", default(int?));
            BarcodeInputMethod = state.Read("BarCodeInputMethod", default(BarcodeInputMethodType?));
        }

        public override void SaveState(IMxpBundle state)
        {
            base.SaveState(state);
            state.Write("ScanBarcode", Barcode);
            state.Write("ScanSkipReason", SkipReason);
            state.Write("ScanSkipReasonId", SkipReasonId);
            state.Write("BarCodeInputMethod", BarcodeInputMethod);
        }

        /// <summary>
        /// Reads the active user profile connection id from app state; SkipScanAsync passes it to
        /// the reason lookup.
        /// </summary>
        protected int CurrentUserProfileConnectionId => Mxp.App.State().ActiveUserProfileConnection.Id.Value;

        protected virtual async Task<bool> CanCompleteScanAsync()
        {
            bool canComplete = true;
            // A skip reason given as text or as an id means the barcode is not validated, so a
            // skipped scan always completes.
            if (string.IsNullOrEmpty(SkipReason) && !SkipReasonId.HasValue)
            {
                canComplete = await ValidateScanResult();
            }
            return canComplete;
        }

        /// <summary>
        /// The base class accepts any barcode; subclasses override this to reject one and return
        /// false.
        /// </summary>
        protected virtual Task<bool> ValidateScanResult() => Task.FromResult(true);

        protected override NavigationRequest OnClose() => new GoBackNavigationRequest("BarcodeScanView");

        protected override void OnSubscribeEvents()
        {
            base.OnSubscribeEvents();
            // Scan results are delivered on the main thread, so HandleScanResult can update bound
            // properties directly.
            _scanToken = Messenger.SubscribeOnMainThread<BarcodeScanResultEvent>(HandleScanResult);
        }

        protected override void OnUnsubscribeEvents()
        {
            base.OnUnsubscribeEvents();
            Messenger.Unsubscribe<BarcodeScanResultEvent>(_scanToken);
        }

        private async Task CompleteScanAsync()
        {
            if (await CanCompleteScanAsync())
            {
                //a user may type in a scan barcode and then click on NEXT
                if (this.BarcodeInputMethod == null && !string.IsNullOrWhiteSpace(this.Barcode))
                {
                    this.BarcodeInputMethod = BarcodeInputMethodType.TypedIn;
                }

                // Subscribers such as AssetLookupViewModel read the barcode, the skip reason id
                // and text, and the input method from these args.
                Messenger.Publish(new ScanCompletedEvent(this, new ScanCompletedArgs { Barcode = Barcode, SkipReason = SkipReason, SkipReasonId = SkipReasonId, BarcodeInputMethod = BarcodeInputMethod }));
                Close();
            }
        }

        private void HandleScanResult(BarcodeScanResultEvent @event)
        {
            // Cleared first so a failed device scan does not leave an earlier input method in
            // place.
            BarcodeInputMethod = null;
            if (@event.ScanResult.TaskResult != Core.Device.DeviceTaskResult.Success)
            {
                // A failed or cancelled device scan keeps the subscription open so a later
                // successful scan is still handled.
                return;
            }

            // Unsubscribes before completing so a second result arriving while validation runs is
            // ignored; a subclass that rejects the scan must subscribe again.
            UnsubscribeEvents();

            Barcode = @event.ScanResult.Text;
            BarcodeInputMethod = BarcodeInputMethodType.ScannedIn;
            // Goes through the command rather than calling CompleteScanAsync directly, so the same
            // validation and publishing apply as for the Next button.
            CompleteScanCommand.Execute();
        }

        private async Task SkipScanAsync()
        {
            // Clears the previous text reason and input method so a cancelled or invalid lookup
            // does not leave stale skip data.
            SkipReason = null;
            BarcodeInputMethod = null;
            LookupReasonCommandContext context = new LookupReasonCommandContext(
                CurrentUserProfileConnectionId,
                WorkManagerResources.MessageAssetScanSkipReasonTitle,
                PreconfiguredReasonClassification.WorkManagerBarcodeSkipReason);

            var response = await _lookupReasonsCommand.ExecuteAsync(context);

            if (response.Notification.IsValid())
            {
                // A preconfigured choice sets the id; free text sets SkipReason; either one makes
                // CanCompleteScanAsync bypass validation.
                SkipReasonId = response.SelectedReason?.Id;
                SkipReason = response.FreeTextReason;
                BarcodeInputMethod = BarcodeInputMethodType.Skipped;

                // The tracked reason is the chosen reason's description, or the free text when no
                // preconfigured reason was picked.
                var selectedReason = response.SelectedReason == null ? response.FreeTextReason : response.SelectedReason.Description;
                await Insights.Track("AssetScanSkipped", new System.Collections.Generic.Dictionary<string, string> { { "Reason", selectedReason } });
                await CompleteScanAsync();
            }
            else
            {
                // An invalid lookup response is shown as a warning and the page stays open without
                // completing.
                await ShowAlertAsync(response.Notification.ToString(), AlertSeverity.Warning);
            }
        }
        #endregion
    }
}
