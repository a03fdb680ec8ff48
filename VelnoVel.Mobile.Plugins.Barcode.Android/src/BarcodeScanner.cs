/*
 * Runs a barcode scan through a ZXing.Mobile scanner and turns its outcome into a
 * BarcodeScanResult. Scan gets a fresh scanner from the factory, applies the configured texts and
 * options, awaits the result, publishes it on the messenger and then drops the scanner. Cancel,
 * Torch, AutoFocus and ToggleTorch reach that scanner only while a scan is in flight and do
 * nothing otherwise.
 */
namespace VelnoVel.Mobile.Plugins.Barcode {
    using System;
    using System.Threading.Tasks;
    using VelnoVel.Core;
    using VelnoVel.Mobile.Core;
    using ZXing.Mobile;

    class BarcodeScanner : IBarcodeScanner
    {
        /// <summary>
        /// Scanner of the scan in progress; null before the first scan and after each completed
        /// one.
        /// </summary>
        private IMobileBarcodeScanner _scanner;
        private readonly IBarcodeScannerFactory _factory;
        private readonly BarcodePluginConfiguration _configuration;

        public BarcodeScanner(IBarcodeScannerFactory factory, BarcodePluginConfiguration configuration)
        {
            _factory = factory;
            _configuration = configuration;
        }

        public async Task<BarcodeScanResult> Scan()
        {
            // A scan that is still running is cancelled before the field is replaced, so only the
            // newest scanner stays reachable.
            _scanner?.Cancel();

            // create new scanner for new requests
            _scanner = _factory.CreateBarcodeScanner();

            // specify custom texts
            _scanner.TopText = _configuration.TopText;
            _scanner.BottomText = _configuration.BottomText;

            // scan using configuration.
            var config = _configuration.MapScanningConfiguration();
            var result = await _scanner.Scan(config);

            // map the parsed result to a new result instance
            var mxpResult = new BarcodeScanResult();

            // A null result and empty text are both treated as cancelled, and the returned result
            // then carries the configured CancelText instead of scan data.
            if (!string.IsNullOrEmpty(result?.Text)) {
                //the result could have been null or the user may have cancelled the operation.
                mxpResult = new BarcodeScanResult() {
                                RawBytes = result.RawBytes,
                                Text = result.Text,
                                TimeStamp = DateTime.FromBinary(result.Timestamp),
                                Format = result.BarcodeFormat.MapFormat()
                            };
            }
            else {
                mxpResult.CancelTask(_configuration.CancelText);
            }

            // publish the result
            Mxp.Messenger.Publish(new BarcodeScanResultEvent(this, mxpResult));

            // If the awaited scan throws, neither the event nor this reset happens.
            _scanner = null;
            return mxpResult;
        }

        public void Cancel()
        {
            _scanner?.Cancel();
        }

        public void Torch(bool on)
        {
            _scanner?.Torch(on);
        }

        public void AutoFocus()
        {
            _scanner?.AutoFocus();
        }

        public void ToggleTorch()
        {
            _scanner?.ToggleTorch();
        }

        public void PauseAnalysis()
        {
            throw new NotSupportedException();
        }

        public void ResumeAnalysis()
        {
            throw new NotSupportedException();
        }
    }
}
