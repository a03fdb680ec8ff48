/*
 * Asset scan step that accepts a barcode only if it equals the asset barcode of the work order,
 * and it allows the scan to be skipped. The expected barcode arrives in the navigation parameters
 * and survives through saved state. ValidateScanResult hooks into the base completion path, so a
 * mismatch shows an alert, keeps the page open and listens again for a new scan.
 */
using System.Threading.Tasks;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.Core.ViewModels;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class AssetScanViewModel : BarcodeScanViewModel, IAssetScanViewModel
    {
        /// <summary>
        /// Allowing a skip also switches the base TopText to the skippable wording for work order
        /// and task scans.
        /// </summary>
        public override bool CanSkipScan => true;

        public override string ScanTitle { get; } = AppResources.PageAssetScan;

        /// <summary>
        /// This is used for navigation for loading the state
        /// </summary>
        public string WorkOrderAssetBarcode { get; set; }

        public AssetScanViewModel(ILookupPreconfiguredReasonsCommand lookupReasonsCommand) : base(lookupReasonsCommand)
        {
        }

        public override void Initialise(IMxpBundle parameters)
        {
            base.Initialise(parameters);
            WorkOrderAssetBarcode = parameters.Read<string>("WorkOrderAssetBarcode", null);
        }

        public override void LoadState(IMxpBundle state)
        {
            base.LoadState(state);

            if (WorkOrderAssetBarcode == null)
            {
                // Saved state fills the barcode only when navigation did not already supply one,
                // so a value passed in navigation takes precedence.
                WorkOrderAssetBarcode = state.Read<string>("WorkOrderAssetBarcode", null);
            }
        }

        public override void SaveState(IMxpBundle state)
        {
            base.SaveState(state);
            state.Write("WorkOrderAssetBarcode", WorkOrderAssetBarcode);
        }

        protected override NavigationRequest OnClose() => new GoBackNavigationRequest("AssetScanView");

        /// <summary>
        /// The barcode must match the asset barcode for the work order
        /// </summary>
        protected override async Task<bool> ValidateScanResult()
        {
            // Exact, case-sensitive string equality: "A1" against "a1" fails; skipped scans never
            // reach this check because a skip reason bypasses validation in the base class.
            var valid = Barcode == WorkOrderAssetBarcode;
            if (!valid)
            {
                if (BarcodeFromType == Models.BarcodeFromType.Task)
                {
                    await ShowAlertAsync(AppResources.MessageAssetScanForTaskFailed, AlertSeverity.Warning);
                }
                else
                {
                    await ShowAlertAsync(AppResources.MessageAssetScanFailed, AlertSeverity.Warning);
                }

                // HandleScanResult unsubscribed before completing, so listening resumes here so
                // the user can try another scan after the rejection.
                SubscribeEvents();
            }

            // Returning false stops CompleteScanAsync from publishing ScanCompletedEvent and
            // closing the page.
            return valid;
        }
    }
}
