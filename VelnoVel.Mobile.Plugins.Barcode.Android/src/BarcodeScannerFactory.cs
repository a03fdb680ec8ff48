/*
 * Creates ZXing.Mobile scanners on demand, after initialising Xamarin.Essentials with the
 * Application of the activity that the monitor reports when the factory is constructed.
 */
using VelnoVel.Core;

namespace VelnoVel.Mobile.Plugins.Barcode {
    using VelnoVel.Mobile.Core;
    using ZXing.Mobile;

    class BarcodeScannerFactory : IBarcodeScannerFactory
    {
        public BarcodeScannerFactory(IMxpActivityMonitor activityMonitor)
        {
            Check.ArgumentNotNull(activityMonitor, nameof (activityMonitor));

            Xamarin.Essentials.Platform.Init(activityMonitor.Activity.Application);
        }

        public MobileBarcodeScanner CreateBarcodeScanner()
        {
            return new MobileBarcodeScanner();
        }
    }
}
