// Stands in for ZXing.Net.Mobile's ZXingScannerFragment: scans continuously from the pictures the host sets in MobileBarcodeScanner.NextImagePath.
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;

namespace ZXing.Mobile
{
    public class ZXingScannerFragment : Fragment
    {
        private CancellationTokenSource _scanning;

        public string TopText { get; set; }

        public string BottomText { get; set; }

        public bool IsTorchOn { get; private set; }

        /// <summary>Shows the texts over the camera picture, as the scanner's overlay does.</summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var overlay = new LinearLayout(Context) { Orientation = Orientation.Vertical };
            overlay.AddView(new TextView(Context) { Text = TopText });
            overlay.AddView(new TextView(Context) { Text = BottomText });
            return overlay;
        }

        /// <summary>Calls the handler on a background thread for each barcode read, until StopScanning.</summary>
        public void StartScanning(Action<Result> scanResultHandler, MobileBarcodeScanningOptions options = null)
        {
            var scanning = new CancellationTokenSource();
            Interlocked.Exchange(ref _scanning, scanning)?.Cancel();
            options = options ?? MobileBarcodeScanningOptions.Default;
            Task.Run(async () =>
            {
                for (var first = true; !scanning.IsCancellationRequested; first = false)
                {
                    var result = await MobileBarcodeScanner.LookAsync(options, first, scanning.Token);
                    scanResultHandler?.Invoke(result);
                }
            });
        }

        public void StopScanning() => Interlocked.Exchange(ref _scanning, null)?.Cancel();

        public void ToggleTorch() => IsTorchOn = !IsTorchOn;
    }
}
