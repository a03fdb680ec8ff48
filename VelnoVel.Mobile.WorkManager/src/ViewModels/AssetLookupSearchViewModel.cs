/*
 * Asset search screen with two modes chosen by the SearchOnlineOnly parameter. In offline mode,
 * StartAsync loads the active profile's work order assets from the offline store into _assetData,
 * and searches filter that list locally. In online-only mode nothing loads at start, and each
 * submitted search queries the server and replaces _assetData with the results. Either way,
 * FilterAssets rebuilds the Assets collection from _assetData. Picking a row publishes
 * AssetOnlineSearchCompletedEvent with the asset and closes the screen.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class AssetLookupSearchViewModel : MxpViewModel, IAssetLookupSearchViewModel
    {
        /// <summary>
        /// Unfiltered source list; FilterAssets rebuilds Assets from it rather than filtering in
        /// place.
        /// </summary>
        private List<Asset> _assetData = new List<Asset>();
        private readonly IAssetLookupOnlineCommand _assetLookupOnlineCommand;
        private ObservableCollection<AssetItemViewModel> _assets;
        private AssetLookupContextMenu _contextMenu;
        private readonly IOfflineStore _offlineStore;
        private bool _searchOnlineOnly;
        private bool _searchOpen;
        private string _searchPhrase;
        private AssetItemViewModel _selectedAsset;

        public AssetLookupSearchViewModel(IOfflineStore offlineStore, IAssetLookupOnlineCommand assetLookupOnlineCommand)
        {
            _offlineStore = offlineStore;
            _assetLookupOnlineCommand = assetLookupOnlineCommand;
            Assets = new ObservableCollection<AssetItemViewModel>();
            SubmitSearchCommand = new MvxAsyncCommand(async () => await SubmitSearchAsync());
            SelectAssetCommand = new MvxCommand<AssetItemViewModel>(SelectAsset);
            // FilterCommand always filters the loaded data locally, unlike SubmitSearchCommand,
            // which goes to the server in online-only mode.
            FilterCommand = new MvxCommand(() => FilterAssets(SearchPhrase));
        }

        public ObservableCollection<AssetItemViewModel> Assets
        {
            get { return _assets; }
            set { SetProperty(ref _assets, value); }
        }

        public AssetLookupContextMenu ContextMenu
        {
            get { return _contextMenu; }
            set
            {
                // The presentation hint is sent only when the menu actually changes, not when the
                // same value is assigned again.
                if (SetProperty(ref _contextMenu, value))
                {
                    ChangePresentation(new AssetLookupContextMenuHint(this, _contextMenu));
                }
            }
        }

        public IMvxCommand FilterCommand { get; }
        /// <summary>
        /// Guards FetchAssetsOnlineAsync against overlapping searches; it raises no change
        /// notification.
        /// </summary>
        public bool OnlineSearchBusy { get; private set; }

        public bool SearchOnlineOnly
        {
            get { return _searchOnlineOnly; }
            set { SetProperty(ref _searchOnlineOnly, value); }
        }

        public bool SearchOpen
        {
            get { return _searchOpen; }
            set { SetProperty(ref _searchOpen, value); }
        }

        public string SearchPhrase
        {
            get { return _searchPhrase; }
            set { SetProperty(ref _searchPhrase, value); }
        }

        public IMvxCommand SelectAssetCommand { get; }

        public AssetItemViewModel SelectedAsset
        {
            get { return _selectedAsset; }
            set { SetProperty(ref _selectedAsset, value); }
        }

        public IMvxAsyncCommand SubmitSearchCommand { get; }

        public void ExitSearchMode()
        {
            Close();
        }

        public override void Initialise(IMxpBundle parameters)
        {
            base.Initialise(parameters);
            SearchOnlineOnly = parameters.Read("SearchOnlineOnly", false);
            // Online-only mode starts with the search open; offline mode starts with it closed.
            SearchOpen = SearchOnlineOnly;
        }

        public override void LoadState(IMxpBundle state)
        {
            base.LoadState(state);
            SearchOnlineOnly = state.Read("SearchOnlineOnly", false);
            SearchPhrase = state.Read<string>("SearchPhrase");
            SearchOpen = state.Read("SearchOpen", false);
            // No search survives a restore, so the busy flag starts cleared; FetchAssetsOnlineAsync
            // checks it before starting a search.
            OnlineSearchBusy = false;
        }

        protected override NavigationRequest OnClose()
            => new GoBackNavigationRequest("AssetLookupSearch");

        public override void SaveState(IMxpBundle state)
        {
            base.SaveState(state);
            state.Write("SearchOnlineOnly", SearchOnlineOnly);
            state.Write("SearchPhrase", SearchPhrase);
            state.Write("SearchOpen", SearchOpen);
            state.Write("OnlineSearchBusy", OnlineSearchBusy);
        }

        public override async Task StartAsync()
        {
            // In online-only mode nothing loads here, and the list stays empty until a search is
            // submitted.
            if (!SearchOnlineOnly)
            {
                await FetchAssetsOfflineAsync();
            }
        }

        private List<AssetItemViewModel> CreateAssetItemViewModels(List<Asset> assets)
        {
            var viewModels = new List<AssetItemViewModel>();
            // Every row is created with IsFreeText false.
            var viewList = assets.Select(asset => new AssetItemViewModel(asset)).ToList();
            viewModels.AddRange(viewList);
            return viewModels;
        }

        private async Task FetchAssetsOfflineAsync()
        {
            // Loads assets for the active profile connection's id, then shows all of them by
            // filtering with null.
            var assets = await _offlineStore.WorkOrders.FetchWorkOrderAssetsAsync(Mxp.App.State().ActiveUserProfileConnection.Id.Value);
            _assetData = assets;
            FilterAssets(null);
        }

        private async Task FetchAssetsOnlineAsync(string phrase, bool matchBarcodeOnly)
        {
            if (!OnlineSearchBusy)
            {
                OnlineSearchBusy = true;
                // A null or empty phrase sends no request and leaves the current list as it is.
                if (!string.IsNullOrEmpty(phrase))
                {
                    // The list is cleared before the request, so earlier results are not shown
                    // while the spinner is up.
                    Assets = new ObservableCollection<AssetItemViewModel>();
                    var results = new Notification();

                    var connection = Mxp.App.State().ActiveUserProfileConnection;
                    var operation = new WorkManagerOperation(connection.ToWorkManagerContext());
                    var criteria = new AssetLookupCriteria(phrase, matchBarcodeOnly);
                    var options = new LookupOptions(new LookupPageSettings(0, 50));
                    var commandContext = new AssetLookupOnlineCommandContext(operation, criteria, options);
                    AssetLookupOnlineCommandResult commandResult;
                    // The spinner is disposed when the using block ends, which is after both the
                    // command and the operation save finish and before any toast or alert.
                    using (ShowProgressSpinner(AppResources.SearchingSyneDex))
                    {
                        commandResult = await _assetLookupOnlineCommand.ExecuteAsync(commandContext);
                        results.AddRange(commandResult.Notification);
                        results.AddRange(await operation.SaveAsync(connection));
                    }

                    if (results.IsValid())
                    {
                        // A valid empty result still replaces _assetData, so the list ends up
                        // empty and a toast names the phrase.
                        if (commandResult.Assets.Count == 0)
                        {
                            ShowToast(AppResources.AssetLookupNoMatchesFound + "'" + phrase + "'");
                        }
                        _assetData = commandResult.Assets;
                        FilterAssets(null);
                    }
                    else
                    {
                        await ShowAlertAsync(results.ToStringWithLineFeeds(), AlertSeverity.Error);
                    }
                }
                else
                {
                    ShowToast(AppResources.AssetSearchEmptySearchPhrase);
                }
                // Cleared on the empty-phrase path as well as after a search.
                OnlineSearchBusy = false;
            }
            else
            {
                // A submit made during a search only shows a toast; it is not queued.
                ShowToast(AppResources.LookupSearchBusy);
            }
        }

        private void FilterAssets(string phrase)
        {
            // Replacing Assets goes through the dispatcher, so this method can also be called from
            // the continuations of the fetches.
            Dispatcher.Invoke(() =>
            {
                // A null or empty phrase keeps every asset and reuses the source list as is;
                // otherwise only assets accepted by Match are kept.
                var filteredAssets = string.IsNullOrEmpty(phrase) ? _assetData : _assetData.Where(x => Match(phrase, x)).ToList();
                Assets = new ObservableCollection<AssetItemViewModel>(CreateAssetItemViewModels(filteredAssets));
            });
        }

        private void HandleLookupCompleted(Asset selectedAsset)
        {
            // Listeners receive the chosen asset through this event, and the screen closes
            // straight after publishing it.
            Messenger.Publish(new AssetOnlineSearchCompletedEvent(this, new LookupCompletedEventArgs<Asset>(selectedAsset)));
            Close();
        }

        /// <summary>
        /// Case-insensitive substring match against code, serial number or description, skipping
        /// null or empty fields. Example: phrase "pu" becomes "PU" and matches code "Pump-01",
        /// which upper-cases to "PUMP-01".
        /// </summary>
        private bool Match(string phrase, Asset asset)
        {
            var upperPhrase = phrase.ToUpper();
            var code = !string.IsNullOrEmpty(asset.Code) && asset.Code.ToUpper().Contains(upperPhrase);
            var serialNumber = !string.IsNullOrEmpty(asset.SerialNumber) && asset.SerialNumber.ToUpper().Contains(upperPhrase);
            var description = !string.IsNullOrEmpty(asset.Description) && asset.Description.ToUpper().Contains(upperPhrase);

            return code || serialNumber || description;
        }

        private void SelectAsset(AssetItemViewModel selectedAssetItemViewModel)
        {
            SelectedAsset = selectedAssetItemViewModel;
            // Publishes the underlying Asset, not the row model.
            HandleLookupCompleted(SelectedAsset.Asset);
        }

        private void ShowToast(string message)
        {
            // Returns without waiting for the toast task, so synchronous code can call it.
            ShowToastAsync(message);
        }

        private async Task SubmitSearchAsync()
        {
            // Submit goes to the server only in online-only mode, with barcode-only matching off;
            // otherwise it filters the offline data by the phrase.
            if (SearchOnlineOnly)
            {
                await FetchAssetsOnlineAsync(SearchPhrase, false);
            }
            else
            {
                FilterAssets(SearchPhrase);
            }
        }
    }
}
