/*
 * Adds a settable WorkOrderAssetBarcode to the barcode scan members.
 */
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface IAssetScanViewModel : IBarcodeScanViewModel
    {
        string WorkOrderAssetBarcode { get; set; }
    }
}
