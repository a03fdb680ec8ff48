/*
 * Translates the plugin's configuration and barcode formats into ZXing.Mobile types and back.
 * MapScanningConfiguration builds the MobileBarcodeScanningOptions that BarcodeScanner.Scan and
 * BarcodeScannerFragment.StartScanning hand to the scanner, and it uses the plugin-to-ZXing
 * MapFormat overload for the allowed formats. The ZXing-to-plugin overload converts the format
 * reported on a decoded result. Both switches list the same twenty formats by name, so any listed
 * format survives a round trip unchanged.
 */
using System.Linq;
using ZXing;
using ZXing.Mobile;

namespace VelnoVel.Mobile.Plugins.Barcode {
    public static class BarcodeScannerExtensions
    {
        /// <summary>
        /// Copies the plugin settings onto a ZXing options object one property at a time, with no
        /// validation or defaulting of the values it copies.
        /// </summary>
        public static MobileBarcodeScanningOptions MapScanningConfiguration(this BarcodePluginConfiguration config)
        {
            // Every assignment below writes into the object obtained from Default, and that same
            // object is returned, so any option not assigned here keeps the value Default gave it.
            MobileBarcodeScanningOptions options = MobileBarcodeScanningOptions.Default;

            options.TryInverted = config.TryInverted;
            options.TryHarder = config.TryHarder;
            options.PureBarcode = config.PureBarcode;
            options.AutoRotate = config.AutoRotate;
            options.UseCode39ExtendedMode = config.UseCode39ExtendedMode;
            // The character set is passed through as given, whether set or not.
            options.CharacterSet = config.CharacterSet;
            options.TryInverted = config.TryInverted;
            options.UseFrontCameraIfAvailable = config.UseFrontCameraIfAvailable;
            options.AssumeGS1 = config.AssumeGS1;
            options.DisableAutofocus = config.DisableAutofocus;
            options.UseNativeScanning = config.UseNativeScanning;
            // No range or sign check is made on these three delays; whatever the configuration
            // holds reaches ZXing unchanged.
            options.DelayBetweenContinuousScans = config.DelayBetweenContinuousScans;
            options.DelayBetweenAnalyzingFrames = config.DelayBetweenAnalyzingFrames;
            options.InitialDelayBeforeAnalyzingFrames = config.InitialDelayBeforeAnalyzingFrames;
            // Each allowed format goes through the plugin-to-ZXing overload in order, so a list of
            // QR_CODE then EAN_13 becomes ZXing QR_CODE then EAN_13. PossibleFormats must not be
            // null, since Enumerable.Select throws ArgumentNullException on a null source, and an
            // empty list gives an empty ZXing list.
            options.PossibleFormats = config.PossibleFormats.Select(x => x.MapFormat()).ToList();

            return options;
        }

        /// <summary>
        /// Converts a ZXing format, such as the one on a decoded result, into the plugin's enum by
        /// matching member names; for example ZXing.BarcodeFormat.CODE_128 becomes
        /// BarcodeFormat.CODE_128.
        /// </summary>
        public static BarcodeFormat MapFormat(this ZXing.BarcodeFormat format)
        {
            switch (format)
            {
                case ZXing.BarcodeFormat.All_1D:
                    return BarcodeFormat.All_1D;
                case ZXing.BarcodeFormat.AZTEC:
                    return BarcodeFormat.AZTEC;
                case ZXing.BarcodeFormat.CODABAR:
                    return BarcodeFormat.CODABAR;
                case ZXing.BarcodeFormat.CODE_128:
                    return BarcodeFormat.CODE_128;
                case ZXing.BarcodeFormat.CODE_39:
                    return BarcodeFormat.CODE_39;
                case ZXing.BarcodeFormat.CODE_93:
                    return BarcodeFormat.CODE_93;
                case ZXing.BarcodeFormat.DATA_MATRIX:
                    return BarcodeFormat.DATA_MATRIX;
                case ZXing.BarcodeFormat.EAN_13:
                    return BarcodeFormat.EAN_13;
                case ZXing.BarcodeFormat.EAN_8:
                    return BarcodeFormat.EAN_8;
                case ZXing.BarcodeFormat.ITF:
                    return BarcodeFormat.ITF;
                case ZXing.BarcodeFormat.MAXICODE:
                    return BarcodeFormat.MAXICODE;
                case ZXing.BarcodeFormat.MSI:
                    return BarcodeFormat.MSI;
                case ZXing.BarcodeFormat.PDF_417:
                    return BarcodeFormat.PDF_417;
                case ZXing.BarcodeFormat.PLESSEY:
                    return BarcodeFormat.PLESSEY;
                case ZXing.BarcodeFormat.QR_CODE:
                    return BarcodeFormat.QR_CODE;
                case ZXing.BarcodeFormat.RSS_14:
                    return BarcodeFormat.RSS_14;
                case ZXing.BarcodeFormat.RSS_EXPANDED:
                    return BarcodeFormat.RSS_EXPANDED;
                case ZXing.BarcodeFormat.UPC_A:
                    return BarcodeFormat.UPC_A;
                case ZXing.BarcodeFormat.UPC_E:
                    return BarcodeFormat.UPC_E;
                case ZXing.BarcodeFormat.UPC_EAN_EXTENSION:
                    return BarcodeFormat.UPC_EAN_EXTENSION;
                // Any value not matched above is cast by its underlying integer. No exception is
                // thrown for unknown values, and the result means the same format only where both
                // enums give that integer the same meaning.
                default:
                    return (BarcodeFormat) format;
            }
        }

        /// <summary>
        /// Reverse of the overload above, turning the plugin's format into ZXing's;
        /// MapScanningConfiguration applies it to every entry of PossibleFormats.
        /// </summary>
        public static ZXing.BarcodeFormat MapFormat(this BarcodeFormat format)
        {
            switch (format)
            {
                case BarcodeFormat.All_1D:
                    return ZXing.BarcodeFormat.All_1D;
                case BarcodeFormat.AZTEC:
                    return ZXing.BarcodeFormat.AZTEC;
                case BarcodeFormat.CODABAR:
                    return ZXing.BarcodeFormat.CODABAR;
                case BarcodeFormat.CODE_128:
                    return ZXing.BarcodeFormat.CODE_128;
                case BarcodeFormat.CODE_39:
                    return ZXing.BarcodeFormat.CODE_39;
                case BarcodeFormat.CODE_93:
                    return ZXing.BarcodeFormat.CODE_93;
                case BarcodeFormat.DATA_MATRIX:
                    return ZXing.BarcodeFormat.DATA_MATRIX;
                case BarcodeFormat.EAN_13:
                    return ZXing.BarcodeFormat.EAN_13;
                case BarcodeFormat.EAN_8:
                    return ZXing.BarcodeFormat.EAN_8;
                case BarcodeFormat.ITF:
                    return ZXing.BarcodeFormat.ITF;
                case BarcodeFormat.MAXICODE:
                    return ZXing.BarcodeFormat.MAXICODE;
                case BarcodeFormat.MSI:
                    return ZXing.BarcodeFormat.MSI;
                case BarcodeFormat.PDF_417:
                    return ZXing.BarcodeFormat.PDF_417;
                case BarcodeFormat.PLESSEY:
                    return ZXing.BarcodeFormat.PLESSEY;
                case BarcodeFormat.QR_CODE:
                    return ZXing.BarcodeFormat.QR_CODE;
                case BarcodeFormat.RSS_14:
                    return ZXing.BarcodeFormat.RSS_14;
                case BarcodeFormat.RSS_EXPANDED:
                    return ZXing.BarcodeFormat.RSS_EXPANDED;
                case BarcodeFormat.UPC_A:
                    return ZXing.BarcodeFormat.UPC_A;
                case BarcodeFormat.UPC_E:
                    return ZXing.BarcodeFormat.UPC_E;
                case BarcodeFormat.UPC_EAN_EXTENSION:
                    return ZXing.BarcodeFormat.UPC_EAN_EXTENSION;
            // As in the other overload, an unmatched value keeps its underlying integer through
            // the cast rather than failing.
            default:
                    return (ZXing.BarcodeFormat) format;
            }
        }
    }
}
