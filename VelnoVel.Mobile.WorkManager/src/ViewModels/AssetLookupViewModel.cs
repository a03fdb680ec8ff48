/*
 * Drives a wizard step in which the user identifies an asset by scanning a barcode, searching, or
 * typing free text, and then announces the outcome. Scan and search each subscribe to a messenger
 * event just before navigating to their screen, and the handler drops that subscription, so each
 * round trip is handled once. Every accepted or cleared outcome goes through ApplyLookupResult. It
 * records the result kind, publishes an AssetLookupCompletedEvent carrying the current Asset, and
 * closes the step only when it was opened for work order creation. Origin, result and asset are
 * saved to and restored from the state bundle under matching keys.
 */
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.Core.Models;
using static VelnoVel.Mobile.Core.Mxp;
using Mxp = VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.Notifications.Input;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Resources;
using WorkManagerResources = VelnoVel.Mobile.WorkManager.Resources.AppResources;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class AssetLookupViewModel : MxpWizardStepViewModel, IAssetLookupViewModel, IAssetLookupResultViewModel
    {
        #region Fields

        private Asset _asset;
        private AssetLookupOrigin _assetLookupOrigin;
        private AssetLookupResult _assetLookupResult;
        /// <summary>
        /// Set by ScanBarcode just before the scanner opens and released by OnScanCompleted, so one
        /// scan completion is handled per scan request.
        /// </summary>
        private MvxSubscriptionToken _scanCompletedToken;
        /// <summary>
        /// Set by Search before the search page opens and released by OnSearchOnlineCompleted when
        /// that page reports back.
        /// </summary>
        private MvxSubscriptionToken _searchOnlineToken;

        #endregion

        #region Properties

        public Asset Asset
        {
            get => _asset;
            set => SetProperty(ref _asset, value);
        }

        public AssetLookupResult AssetLookupResult
        {
            get => _assetLookupResult;
            private set => SetProperty(ref _assetLookupResult, value);
        }

        public IMvxCommand ClearLookupResultCommand { get; }

        public IMvxCommand ViewAssetLookupResultCommand { get; }

        public AssetLookupOrigin AssetLookupOrigin
        {
            get => _assetLookupOrigin;
            private set => SetProperty(ref _assetLookupOrigin, value);
        }

        public IMvxAsyncCommand EnterFreeTextCommand { get; }

        public IMvxAsyncCommand ScanBarcodeCommand { get; }

        public IMvxCommand SearchCommand { get; }

        /// <summary>
        /// The origin picks the page title: work order creation shows the create-work-order title,
        /// and any other origin shows the edit-asset title.
        /// </summary>
        public override string Title => AssetLookupOrigin == AssetLookupOrigin.WorkOrderCreate ?
                                        WorkManagerResources.PageWorkOrderCreate :
                                        WorkManagerResources.AssetLookupTitleEditAsset;

        public IAppPermissions AppPermissions { get; }

        #endregion

        #region Constructors

        public AssetLookupViewModel(IAppPermissions appPermissions)
        {
            // Starts with an empty Asset so the barcode and free-text handlers can set properties
            // on it without a null check.
            Asset = new Asset();
            AppPermissions = appPermissions;
            SearchCommand = new MvxCommand<bool?>(Search);
            ScanBarcodeCommand = new MvxAsyncCommand(ScanBarcode);
            EnterFreeTextCommand = new MvxAsyncCommand(ShowFreeTextDialog);
            ClearLookupResultCommand = new MvxCommand(ClearLookupResult);

            ViewAssetLookupResultCommand = null;
        }

        #endregion

        #region Methods

        /// <summary>
        /// This step never blocks the wizard from moving forward or back.
        /// </summary>
        public override bool CanStepNext()
        {
            return true;
        }

        public override bool CanStepPrevious()
        {
            return true;
        }

        public override void Initialise(IMxpBundle parameters)
        {
            base.Initialise(parameters);
            // With no parameters, or an empty bundle, the origin stays WorkOrderCreate.
            AssetLookupOrigin = AssetLookupOrigin.WorkOrderCreate;
            if (parameters != null && parameters.Count > 0)
            {
                // A non-empty bundle that lacks the "AssetLookupOrigin" key yields
                // WorkOrderFeedback rather than the WorkOrderCreate set just above.
                AssetLookupOrigin = parameters.Read("AssetLookupOrigin", AssetLookupOrigin.WorkOrderFeedback);
            }
        }

        public override void LoadState(IMxpBundle state)
        {
            base.LoadState(state);
            // Unlike Initialise, a missing origin here falls back to WorkOrderFeedback, and a
            // missing asset comes back as null.
            AssetLookupOrigin = state.Read("AssetLookupOrigin", AssetLookupOrigin.WorkOrderFeedback);
            AssetLookupResult = state.Read("AssetLookupResult", AssetLookupResult.None);
            Asset = state.Read("LookupAsset", default(Asset));
        }

        public override void SaveState(IMxpBundle state)
        {
            base.SaveState(state);
            // These keys must match those read in LoadState, or a restored step loses its origin,
            // result or asset.
            state.Write("AssetLookupOrigin", AssetLookupOrigin);
            state.Write("AssetLookupResult", AssetLookupResult);
            state.Write("LookupAsset", Asset);
        }

        protected override NavigationRequest OnClose()
        {
            return new GoBackNavigationRequest("AssetLookup");
        }

        private void ApplyLookupResult(AssetLookupResult assetLookupResult)
        {
            AssetLookupResult = assetLookupResult;
            // Listeners are told about every result, including None after a clear, and they
            // receive the current Asset instance.
            Messenger.Publish(new AssetLookupCompletedEvent(this, new LookupCompletedEventArgs<Asset>(Asset)));
            // The step closes only for WorkOrderCreate with a real result, so clearing never
            // closes it and feedback-origin lookups stay open.
            if (AssetLookupOrigin == AssetLookupOrigin.WorkOrderCreate && assetLookupResult != AssetLookupResult.None)
            {
                Close();
            }
        }

        private void ClearLookupResult()
        {
            // A fresh Asset drops any barcode, free text or search match before None is published.
            Asset = new Asset();
            ApplyLookupResult(AssetLookupResult.None);
        }

        private void OnScanCompleted(ScanCompletedEvent @event)
        {
            // Unsubscribes first, so any later ScanCompletedEvent is ignored until ScanBarcode
            // subscribes again.
            Messenger.Unsubscribe<ScanCompletedEvent>(_scanCompletedToken);
            if (!string.IsNullOrEmpty(@event.Args.Barcode))
            {
                // The barcode is written onto the existing Asset, keeping its other fields; a
                // search match instead replaces the whole Asset.
                Asset.Barcode = @event.Args.Barcode;
                ApplyLookupResult(AssetLookupResult.Barcode);
            }
            else
            {
                ShowToastAsync(AppResources.ToastNoBarcodeScanned);
            }
        }

        private void OnSearchOnlineCompleted(AssetOnlineSearchCompletedEvent @event)
        {
            Messenger.Unsubscribe<AssetOnlineSearchCompletedEvent>(_searchOnlineToken);
            if (@event.Args.Item != null)
            {
                // The selected item becomes the Asset, so a barcode or free text entered earlier
                // is replaced along with it.
                Asset = @event.Args.Item;
                ApplyLookupResult(AssetLookupResult.SearchMatch);
            }
            else
            {
                ShowToastAsync(AppResources.ToastNoAssetSelected);
            }
        }

        private async Task ScanBarcode()
        {
            // Without camera permission nothing is subscribed and the scanner is not shown.
            var result = await AppPermissions.AllowUseCameraAsync();
            if (result)
            {
                // Subscribes before showing the scanner so the completion event published when the
                // scanner closes is received on the main thread.
                _scanCompletedToken = Messenger.SubscribeOnMainThread<ScanCompletedEvent>(OnScanCompleted);
                Mxp.App.NavigationService().ShowBarcodeScanner(BarcodeFromType.Task);
            }
        }

        private void Search(bool? searchOnlineOnly)
        {
            _searchOnlineToken = Messenger.SubscribeOnMainThread<AssetOnlineSearchCompletedEvent>(OnSearchOnlineCompleted);
            // A null argument from the command binding is treated as false.
            Mxp.App.NavigationService().ShowAssetLookupSearch(searchOnlineOnly ?? false);
        }

        private async Task ShowFreeTextDialog()
        {
            var inputPrompt = new InputPrompt(message: null, title: WorkManagerResources.TitleEnterFreeText);
            inputPrompt = await ShowInputPromptAsync(inputPrompt);
            // A cancelled prompt does nothing; a confirmed empty entry shows a toast and leaves
            // the Asset unchanged.
            if (inputPrompt.Confirmed)
            {
                if (inputPrompt.Text.Length > 0)
                {
                    Asset.FreeText = inputPrompt.Text;
                    ApplyLookupResult(AssetLookupResult.FreeText);
                }
                else
                {
                    await ShowToastAsync(WorkManagerResources.ToastFreeTextNotSpecified);
                }
            }
        }

        #endregion
    }
}
