/*
 * Declares the state a searchable asset list binds to. This covers the asset collection, the
 * phrase, whether search is open, whether it is online-only or busy online, and the selected
 * asset. Commands filter, select and submit, and only submit is asynchronous.
 */
using System.Collections.ObjectModel;
using MvvmCross.Commands;
using VelnoVel.Mobile.WorkManager.Hints;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface IAssetLookupSearchViewModel
    {
        ObservableCollection<AssetItemViewModel> Assets { get; }
        AssetLookupContextMenu ContextMenu { get; set; }
        IMvxCommand FilterCommand { get; }
        bool OnlineSearchBusy { get; }
        bool SearchOnlineOnly { get; }
        bool SearchOpen { get; set; }
        string SearchPhrase { get; set; }
        IMvxCommand SelectAssetCommand { get; }
        AssetItemViewModel SelectedAsset { get; }
        IMvxAsyncCommand SubmitSearchCommand { get; }

        /// <summary>
        /// If in active state, will deactivate the Mode. Hence the reference to Search.
        /// </summary>
        void ExitSearchMode();
    }
}
