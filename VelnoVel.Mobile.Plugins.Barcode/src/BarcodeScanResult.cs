using VelnoVel.Mobile.Core.Device;
using System;

namespace VelnoVel.Mobile.Plugins.Barcode
{
    /// <summary>
    /// Barcode scanning result.
    /// </summary>
    public class BarcodeScanResult : DeviceTaskExecutionResult
    {
        /// <summary>
        /// Gets or sets the raw bytes of the barcode.
        /// </summary>
        /// <value>The raw bytes.</value>
        public byte[] RawBytes { get; set; }

        /// <summary>
        /// Gets or sets the barcode text.
        /// </summary>
        /// <value>The text.</value>
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets the timestamp of the scan.
        /// </summary>
        /// <value>The timestamp.</value>
        public DateTime? TimeStamp { get; set; }

        /// <summary>
        /// Gets or sets the bar code format.
        /// </summary>
        /// <value>The format.</value>
        public BarcodeFormat Format { get; set; }
    }
}
