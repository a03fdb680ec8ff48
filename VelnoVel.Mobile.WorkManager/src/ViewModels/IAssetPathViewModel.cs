/*
 * Declares a view model for showing an asset path: a title and an observable collection of
 * AssetPathModel entries, so bound views see entries added or removed.
 */
using System.Collections.ObjectModel;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Services;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface IAssetPathViewModel : IMxpViewModel
    {
        string PathTitle { get; }
        ObservableCollection<AssetPathModel> AssetPathCollection { get; }
    }
}
