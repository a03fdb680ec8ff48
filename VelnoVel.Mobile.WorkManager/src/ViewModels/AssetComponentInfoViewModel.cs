/*
 * Shows the details of one asset component fetched from the server and lets the user pick it as
 * the result of a component lookup. Initialise or LoadState supplies AssetComponentServerId, and
 * StartAsync then runs the fetch command inside a WorkManagerOperation, merging the operation's
 * save result with the command's notification. On success, the component's asset path and
 * component path are split into AssetPathModel lists for display. Each path is a
 * backslash-separated string of bracketed codes with descriptions, and each list has an empty
 * flag, a visibility toggle and a last-entry property. SelectCommand publishes the component as a
 * lookup selection event and closes the screen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using MvvmCross.Commands;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.Security;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class AssetComponentInfoViewModel : MxpViewModel, IAssetComponentInfoViewModel
    {
        private AssetComponent _assetComponent;
        private ObservableCollection<AssetPathModel> _assetPathCollection;
        private bool _assetPathEmpty;
        private bool _assetPathVisible;
        private bool _canSelect;
        private ObservableCollection<AssetPathModel> _componentPathCollection;
        private bool _componentPathEmpty;
        private bool _componentPathVisible;
        private readonly IFetchAssetComponentInfoCommand _fetchAssetComponentInfoCommand;
        private AssetPathModel _lastPathAsset;
        private AssetPathModel _lastPathComponent;
        /// <summary>
        /// Guards FetchAssetComponentAsync against a second fetch starting while one is still
        /// awaited.
        /// </summary>
        private bool _onlineCallInProgress;

        public AssetComponentInfoViewModel(IFetchAssetComponentInfoCommand fetchAssetComponentInfoCommand)
        {
            Check.ArgumentNotNull(fetchAssetComponentInfoCommand, "fetchAssetComponentInfoCommand");
            _fetchAssetComponentInfoCommand = fetchAssetComponentInfoCommand;
            SelectCommand = new MvxCommand(SelectComponent);
            ToggleAssetPathVisibleCommand = new MvxCommand(ToggleAssetPathVisible);
            ToggleComponentPathVisibleCommand = new MvxCommand(ToggleComponentPathVisible);
            ViewAssetPathCommand = new MvxCommand(ViewAssetPath);
            ViewComponentPathCommand = new MvxCommand(ViewComponentPath);
        }

        public AssetComponent AssetComponent
        {
            get { return _assetComponent; }
            set
            {
                SetProperty(ref _assetComponent, value);
                // CanSelect follows this property, so selecting is enabled only while a component
                // is loaded; assigning null disables it.
                CanSelect = _assetComponent != null;
            }
        }

        /// <summary>
        /// Set only from the navigation parameters or from saved state, under the key
        /// AssetComponentServerId; the fetch sends it to the server.
        /// </summary>
        public long AssetComponentServerId { get; private set; }

        public ObservableCollection<AssetPathModel> AssetPathCollection
        {
            get { return _assetPathCollection; }
            set { SetProperty(ref _assetPathCollection, value); }
        }

        public bool AssetPathEmpty
        {
            get { return _assetPathEmpty; }
            set
            {
                SetProperty(ref _assetPathEmpty, value);
                // AssetPathVisible is derived from this flag, so its change is raised here too and
                // bindings re-read it.
                OnPropertyChanged("AssetPathVisible", false);
            }
        }

        public bool AssetPathVisible
        {
            // True only when the user has toggled it on and the asset path is not empty; the
            // stored toggle is kept apart from the empty flag.
            get { return _assetPathVisible && !AssetPathEmpty; }
            set { SetProperty(ref _assetPathVisible, value); }
        }

        public bool CanSelect
        {
            get { return _canSelect; }
            set { SetProperty(ref _canSelect, value); }
        }

        public ObservableCollection<AssetPathModel> ComponentPathCollection
        {
            get { return _componentPathCollection; }
            set { SetProperty(ref _componentPathCollection, value); }
        }

        public bool ComponentPathEmpty
        {
            get { return _componentPathEmpty; }
            set
            {
                SetProperty(ref _componentPathEmpty, value);
                // ComponentPathVisible is derived from this flag, so its change is raised here too
                // and bindings re-read it.
                OnPropertyChanged("ComponentPathVisible", false);
            }
        }

        public bool ComponentPathVisible
        {
            get { return _componentPathVisible && !ComponentPathEmpty; }
            set { SetProperty(ref _componentPathVisible, value); }
        }

        public AssetPathModel LastPathAsset
        {
            get { return _lastPathAsset; }
            set { SetProperty(ref _lastPathAsset, value); }
        }

        public AssetPathModel LastPathComponent
        {
            get { return _lastPathComponent; }
            set { SetProperty(ref _lastPathComponent, value); }
        }

        public bool OnlineCallInProgress
        {
            get { return _onlineCallInProgress; }
            // Only FetchAssetComponentAsync changes this flag.
            private set { SetProperty(ref _onlineCallInProgress, value); }
        }

        public IMvxCommand SelectCommand { get; private set; }
        public IMvxCommand ToggleAssetPathVisibleCommand { get; private set; }
        public IMvxCommand ToggleComponentPathVisibleCommand { get; private set; }
        public IMvxCommand ViewAssetPathCommand { get; private set; }
        public IMvxCommand ViewComponentPathCommand { get; private set; }

        public override void Initialise(IMxpBundle parameters)
        {
            base.Initialise(parameters);
            // SaveState writes the id under the same key, so LoadState can restore it after the
            // view model is recreated.
            AssetComponentServerId = parameters.Read<long>("AssetComponentServerId");
        }

        public override void LoadState(IMxpBundle state)
        {
            base.LoadState(state);
            AssetComponentServerId = state.Read<long>("AssetComponentServerId");
        }

        protected override NavigationRequest OnClose()
            => new GoBackNavigationRequest("ViewAssetComponentInfo");

        public override void SaveState(IMxpBundle state)
        {
            base.SaveState(state);
            state.Write("AssetComponentServerId", AssetComponentServerId);
        }

        public override async Task StartAsync()
        {
            await FetchAssetComponentAsync();
        }

        private async Task FetchAssetComponentAsync()
        {
            // A call made while a fetch is pending returns without doing anything rather than
            // waiting.
            if (!OnlineCallInProgress)
            {
                OnlineCallInProgress = true;

                var results = new Notification();

                var connection = Mxp.App.State().ActiveUserProfileConnection;
                var operation = new WorkManagerOperation(connection.ToWorkManagerContext());
                var commandContext = new AssetComponentInfoCommandContext(operation, AssetComponentServerId);
                var fetchCommandResult = await _fetchAssetComponentInfoCommand.ExecuteAsync(commandContext);

                // The operation is saved even when the command reported problems. Both
                // notifications are merged, so a failure in either one shows in a single alert.
                results.AddRange(fetchCommandResult.Notification);
                results.AddRange(await operation.SaveAsync(connection));

                if (results.IsValid())
                {
                    // A valid result with no component leaves the previous component and path
                    // lists unchanged.
                    if (fetchCommandResult.AssetComponent != null)
                    {
                        AssetComponent = fetchCommandResult.AssetComponent;
                        // As side effects, each call also sets its path's empty flag and
                        // last-entry property.
                        AssetPathCollection = InitializeAssetPathCollection(AssetComponent.AssetPath, PathKind.Asset);
                        ComponentPathCollection = InitializeAssetPathCollection(AssetComponent.ComponentPath, PathKind.Component);
                    }
                }
                else
                {
                    await ShowAlertAsync(results.ToString(), AlertSeverity.Error);
                }

                OnlineCallInProgress = false;
            }
        }

        /// <summary>
        /// Turns a backslash-separated path into display models and updates that path kind's empty
        /// flag and last entry. Null or empty input sets the empty flag and returns null. Example:
        /// "[A1] Plant \ [B2] Pump" splits into "[A1] Plant " and " [B2] Pump", which are trimmed
        /// and parsed into A1/Plant marked First and B2/Pump marked Last.
        /// </summary>
        private ObservableCollection<AssetPathModel> InitializeAssetPathCollection(string slashPath, PathKind pathKind)
        {
            if (string.IsNullOrEmpty(slashPath))
            {
                if (pathKind == PathKind.Asset) { AssetPathEmpty = true; } else { ComponentPathEmpty = true; }
                return null;
            }
            if (pathKind == PathKind.Asset) { AssetPathEmpty = false; } else { ComponentPathEmpty = false; }
            var separator = new[] { @"\" };
            // RemoveEmptyEntries drops the blank pieces left by leading, trailing or doubled
            // backslashes.
            var individualPathEntries = slashPath.Split(separator, StringSplitOptions.RemoveEmptyEntries);
            var pathModelCollection = new ObservableCollection<AssetPathModel>();
            foreach (var individualPathEntry in individualPathEntries)
            {
                pathModelCollection.Add(PathTextToAssetPathModel(individualPathEntry.Trim()));
            }
            // Every model starts as Middle, and then the first and last are re-marked. With a
            // single entry the same model is marked First and then Last, so it ends as Last.
            pathModelCollection[0].Position = AssetPathPosition.First;
            var lastPathModel = pathModelCollection[pathModelCollection.Count - 1];
            lastPathModel.Position = AssetPathPosition.Last;
            if (pathKind == PathKind.Asset)
            {
                LastPathAsset = lastPathModel;
            }
            else
            {
                LastPathComponent = lastPathModel;
            }
            return pathModelCollection;
        }

        /// <summary>
        /// Parses one entry of the form "[code] description". The code is the text from index 1 up
        /// to the first ']', and the description is everything after it, both trimmed. Example:
        /// "[P01] Main pump" gives code "P01" and description "Main pump". The first character is
        /// skipped without being checked.
        /// </summary>
        private AssetPathModel PathTextToAssetPathModel(string path)
        {
            var separator = path.IndexOf(']');
            var code = path.Substring(1, separator - 1).Trim();
            var description = path.Substring(separator + 1, path.Length - separator - 1).Trim();
            return new AssetPathModel { Code = code, Description = description, Position = AssetPathPosition.Middle };
        }

        private void SelectComponent()
        {
            // Wraps the component in the same item type the lookup list uses, so the lookup can
            // treat it as a picked row.
            var viewModel = new AssetComponentItemViewModel(AssetComponent);
            // AssetComponentLookupViewModel listens for this event and runs its SelectCommand with
            // the wrapped item, which completes the lookup; this screen then closes itself.
            Messenger.Publish(new AssetComponentLookupSelectCompletedEvent(this, new LookupCompletedEventArgs<AssetComponentItemViewModel>(viewModel)));
            Close();
        }

        private void ToggleAssetPathVisible()
        {
            // Toggles the combined value. While the path is empty, each call stores true and the
            // property still reads false.
            AssetPathVisible = !AssetPathVisible;
        }

        private void ToggleComponentPathVisible()
        {
            ComponentPathVisible = !ComponentPathVisible;
        }

        private void ViewAssetPath()
        {
            // Passes the raw backslash path string to the path screen, not the parsed models.
            Mxp.App.NavigationService().ShowAssetOrComponentPath(new AssetOrComponentPath(PathType.Asset, AssetComponent.AssetPath));
        }

        private void ViewComponentPath()
        {
            Mxp.App.NavigationService().ShowAssetOrComponentPath(new AssetOrComponentPath(PathType.Component, AssetComponent.ComponentPath));
        }
    }
}
