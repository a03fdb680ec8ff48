/*
 * Adds the ways a lookup starts to the result members: asynchronous free-text entry and barcode
 * scan, a synchronous search command, and the lookup's origin.
 */
using MvvmCross.Commands;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface IAssetLookupViewModel : IAssetLookupResultViewModel
    {
        IMvxAsyncCommand EnterFreeTextCommand { get; }

        IMvxAsyncCommand ScanBarcodeCommand { get; }
        IMvxCommand SearchCommand { get; }
        AssetLookupOrigin AssetLookupOrigin { get; }
    }
}
