/*
 * Row model for one asset in the asset search list. It holds the asset, a selection flag for
 * ISelectable, a free-text flag and a command for showing asset info.
 */
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class AssetItemViewModel : ItemViewModelBase, ISelectable
    {
        private Asset _asset;
        private bool _isFreeText;
        private bool _isSelected;
        private IMvxCommand _showAssetInfoCommand;

        /// <summary>
        /// isFreeText defaults to false, and the search screen creates every row this way.
        /// </summary>
        public AssetItemViewModel(Asset asset, bool isFreeText = false)
        {
            Check.ArgumentNotNull(asset, "asset");
            Asset = asset;
            IsFreeText = isFreeText;
            ShowAssetInfoCommand = new MvxCommand(ShowAssetInfo);
        }

        /// <summary>
        /// Falls back to -1 when the asset's ServerId is null, so Id always yields a number.
        /// </summary>
        public long Id => Asset.ServerId ?? -1;

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        public Asset Asset
        {
            get { return _asset; }
            set { SetProperty(ref _asset, value); }
        }

        public bool IsFreeText
        {
            get { return _isFreeText; }
            set { SetProperty(ref _isFreeText, value); }
        }

        public IMvxCommand ShowAssetInfoCommand
        {
            get { return _showAssetInfoCommand; }
            set { SetProperty(ref _showAssetInfoCommand, value); }
        }

        private void ShowAssetInfo()
        {
        }
    }
}
