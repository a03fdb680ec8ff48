/*
 * Declares the bindable state of a barcode scan screen. This covers the barcode and where it came
 * from, the title with top and bottom text, CanSkipScan and a skip reason. Two async commands
 * complete the scan or skip it.
 */
using MvvmCross.Commands;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface IBarcodeScanViewModel : IMxpViewModel
    {
        string Barcode { get; set; }

        string ScanTitle { get; }

        bool CanSkipScan  { get; }

        IMvxAsyncCommand CompleteScanCommand { get; }

        string SkipReason  { get; set; }

        IMvxAsyncCommand SkipScanCommand { get; }

        BarcodeFromType BarcodeFromType { get; set; }
        
        string BottomText { get; }

        string TopText { get; }
    }
}
