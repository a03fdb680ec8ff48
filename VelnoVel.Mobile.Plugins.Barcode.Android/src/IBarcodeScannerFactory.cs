/*
 * Lets BarcodeScanner get a new ZXing.Mobile scanner for each scan without building one itself.
 */
using ZXing.Mobile;

namespace VelnoVel.Mobile.Plugins.Barcode {
    interface IBarcodeScannerFactory
    {
        MobileBarcodeScanner CreateBarcodeScanner();
    }
}
