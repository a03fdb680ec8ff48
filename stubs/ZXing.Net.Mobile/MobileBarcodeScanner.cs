// Stands in for ZXing.Net.Mobile's MobileBarcodeScanner: the camera "sees" the picture file the host sets in NextImagePath.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using StbImageSharp;

namespace ZXing.Mobile
{
    public interface IMobileBarcodeScanner
    {
        string TopText { get; set; }

        string BottomText { get; set; }

        /// <summary>Completes with the first barcode read, or null when cancelled.</summary>
        Task<Result> Scan(MobileBarcodeScanningOptions options);

        void Cancel();

        void Torch(bool on);

        void ToggleTorch();

        void AutoFocus();
    }

    public class MobileBarcodeScanner : IMobileBarcodeScanner
    {
        private static string _nextImagePath;
        private CancellationTokenSource _scanning;

        /// <summary>
        /// Picture file (PNG, JPEG, BMP, GIF) that the camera of a running scan sees next. A scan takes it
        /// when it looks (every DelayBetweenAnalyzingFrames ms), so each picture is read once.
        /// </summary>
        public static string NextImagePath
        {
            get => Volatile.Read(ref _nextImagePath);
            set => Volatile.Write(ref _nextImagePath, value);
        }

        public string TopText { get; set; }

        public string BottomText { get; set; }

        public bool IsTorchOn { get; private set; }

        public async Task<Result> Scan(MobileBarcodeScanningOptions options)
        {
            var scanning = new CancellationTokenSource();
            Interlocked.Exchange(ref _scanning, scanning)?.Cancel();
            try
            {
                return await LookAsync(options ?? MobileBarcodeScanningOptions.Default, first: true, scanning.Token);
            }
            catch (OperationCanceledException)
            {
                return null;
            }
        }

        public void Cancel() => Interlocked.Exchange(ref _scanning, null)?.Cancel();

        public void Torch(bool on) => IsTorchOn = on;

        public void ToggleTorch() => IsTorchOn = !IsTorchOn;

        /// <summary>A picture is always in focus.</summary>
        public void AutoFocus()
        {
        }

        /// <summary>Looks at each picture the host sets until one holds a barcode; throws when cancelled.</summary>
        internal static async Task<Result> LookAsync(MobileBarcodeScanningOptions options, bool first, CancellationToken cancel)
        {
            await Task.Delay(first ? options.InitialDelayBeforeAnalyzingFrames : options.DelayBetweenContinuousScans, cancel);
            while (true)
            {
                var path = Interlocked.Exchange(ref _nextImagePath, null);
                var result = path == null ? null : Decode(path, options);
                if (result != null)
                {
                    return result;
                }

                await Task.Delay(Math.Max(options.DelayBetweenAnalyzingFrames, 10), cancel);
            }
        }

        private static Result Decode(string path, MobileBarcodeScanningOptions options)
        {
            ImageResult image;
            try
            {
                using (var stream = File.OpenRead(path))
                {
                    image = ImageResult.FromStream(stream, ColorComponents.RedGreenBlueAlpha);
                }
            }
            catch (Exception e)
            {
                // A camera that sees no picture reads nothing; the host is told why.
                Console.Error.WriteLine("Barcode scanner: cannot read picture " + path + ": " + e.Message);
                return null;
            }

            var reader = new BarcodeReaderGeneric
            {
                AutoRotate = options.AutoRotate ?? false,
                Options =
                {
                    TryHarder = options.TryHarder ?? false,
                    TryInverted = options.TryInverted ?? false,
                    PureBarcode = options.PureBarcode ?? false,
                    UseCode39ExtendedMode = options.UseCode39ExtendedMode ?? false,
                    AssumeGS1 = options.AssumeGS1 ?? false,
                    CharacterSet = options.CharacterSet,
                    PossibleFormats = options.PossibleFormats?.Count > 0 ? options.PossibleFormats : null
                }
            };
            return reader.Decode(new RGBLuminanceSource(image.Data, image.Width, image.Height, RGBLuminanceSource.BitmapFormat.RGBA32));
        }
    }
}
