/*
 * Embeddable Android scanning fragment that takes its texts, options and cancel text from the
 * plugin's default configuration rather than the registered one. It reports each result the way
 * BarcodeScanner.Scan does, as a BarcodeScanResult published on the messenger.
 */
namespace VelnoVel.Mobile.Plugins.Barcode {
    using System;
    using Android.Runtime;
    using VelnoVel.Mobile.Core;
    using ZXing;
    using ZXing.Mobile;

    /// <summary>
    /// The Register attribute gives the class this Java name, so Android layouts and Java code can
    /// refer to it.
    /// </summary>
    [Register("velnovel.mobile.plugins.barcode.BarcodeScannerFragment")]
    public class BarcodeScannerFragment : ZXingScannerFragment
    {
        public BarcodeScannerFragment()
        {
            this.TopText = BarcodePluginConfiguration.Default.TopText;
            this.BottomText = BarcodePluginConfiguration.Default.BottomText;
        }
        
        public void StartScanning(MobileBarcodeScanningOptions options = null)
        {
            // Without options the default configuration is mapped. The callback discards the value
            // HandleScanResult returns, so listeners get the result only through the published
            // event.
            base.StartScanning(r => this.HandleScanResult(r), options ?? BarcodePluginConfiguration.Default.MapScanningConfiguration());
        }

        protected virtual BarcodeScanResult HandleScanResult(ZXing.Result result)
        {
            // map the parsed result to a new result instance
            BarcodeScanResult mxpResult = new BarcodeScanResult();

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
                // The cancel text comes from the default configuration, even when a different
                // configuration was registered through the plugin.
                mxpResult.CancelTask(BarcodePluginConfiguration.Default.CancelText);
            }

            // publish the result
            Mxp.Messenger.Publish(new BarcodeScanResultEvent(this, mxpResult));
            return mxpResult;
        }
    }
}
