/*
 * Holds barcode scanning settings: the texts shown on the scanner, the decoder switches, the
 * camera choices and the timing delays. The constructor is private, so the static Default is the
 * only instance, and callers adjust it through its setters and its formats list. Because that
 * instance is shared, a change made through it is seen by every later reader.
 */
using MvvmCross.Plugin;
using VelnoVel.Mobile.Core.Plugins;
using System.Collections.Generic;

namespace VelnoVel.Mobile.Plugins.Barcode
{
    public class BarcodePluginConfiguration : IMxpPluginConfiguration, IMvxPluginConfiguration
    {
        private BarcodePluginConfiguration()
        {
            CancelText = Strings.BarcodeScanCancelled;
            TopText = Strings.BarcodeTopText;
            BottomText = Strings.BarcodeTopText;
            TryInverted = true;
            // The three delays are plain integers, and the first analysis waits longer (300) than
            // the gap between frames (150).
            DelayBetweenAnalyzingFrames = 150;
            InitialDelayBeforeAnalyzingFrames = 300;
            DelayBetweenContinuousScans = 1000;
        }

        /// <summary>
        /// Get-only and starts empty, so formats are added to this list rather than replacing it.
        /// </summary>
        public List<BarcodeFormat> PossibleFormats { get; } = new List<BarcodeFormat>();
        public string BottomText { get; set; }
        public string CancelText { get; set; }
        public string TopText { get; set; }
        /// <summary>
        /// These nullable switches stay null unless set here or by a caller, apart from
        /// TryInverted, which the constructor sets to true.
        /// </summary>
        public bool? TryHarder { get; set; }
        public bool? PureBarcode { get; set; }
        public bool? AutoRotate { get; set; }
        public bool? UseCode39ExtendedMode { get; set; }
        public string CharacterSet { get; set; }
        public bool? TryInverted { get; set; }
        public bool? UseFrontCameraIfAvailable { get; set; }
        public bool? AssumeGS1 { get; set; }
        public bool DisableAutofocus { get; set; }
        public bool UseNativeScanning { get; set; }
        public int DelayBetweenContinuousScans { get; set; }
        public int DelayBetweenAnalyzingFrames { get; set; }
        public int InitialDelayBeforeAnalyzingFrames { get; set; }
        public static readonly BarcodePluginConfiguration Default = new BarcodePluginConfiguration();
    }
}
