/*
 * Declares the result side of an asset lookup: the found Asset, the AssetLookupResult, and
 * commands to clear or view that result.
 */
using MvvmCross.Commands;
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface IAssetLookupResultViewModel
    {
        Asset Asset { get; }
        AssetLookupResult AssetLookupResult { get; }
        IMvxCommand ClearLookupResultCommand { get; }
        IMvxCommand ViewAssetLookupResultCommand { get; }
    }
}
