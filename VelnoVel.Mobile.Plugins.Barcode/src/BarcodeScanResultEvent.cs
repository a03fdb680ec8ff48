using MvvmCross.Plugin.Messenger;

namespace VelnoVel.Mobile.Plugins.Barcode
{
    /// <summary>
    /// Barcode scanning result event.
    /// </summary>
    public class BarcodeScanResultEvent : MvxMessage
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="VelnoVel.Mobile.Plugins.Barcode.BarcodeScanResultEvent"/> class.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="scanResult">Barcode result.</param>
        public BarcodeScanResultEvent(object sender, BarcodeScanResult scanResult) : base(sender) =>
            ScanResult = scanResult;

        /// <summary>
        /// Gets the barcode scanner result.
        /// </summary>
        /// <value>The scan result.</value>
        public BarcodeScanResult ScanResult { get; }
    }
}
