// Stands in for ZXing.Net.Mobile's MobileBarcodeScanningOptions: the decoding and timing settings of a scan.
using System.Collections.Generic;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        /// <summary>A new set of default options at each read.</summary>
        public static MobileBarcodeScanningOptions Default => new MobileBarcodeScanningOptions();

        /// <summary>Empty: every format is looked for.</summary>
        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();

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

        /// <summary>Milliseconds to wait after a barcode is found before looking again (continuous scanning).</summary>
        public int DelayBetweenContinuousScans { get; set; } = 1000;

        /// <summary>Milliseconds between two looks at what the camera sees.</summary>
        public int DelayBetweenAnalyzingFrames { get; set; } = 150;

        /// <summary>Milliseconds before the first look.</summary>
        public int InitialDelayBeforeAnalyzingFrames { get; set; } = 300;
    }
}
