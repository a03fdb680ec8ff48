/*
 * Represents one asset component as a row in a list lookup, or a group header row, and the
 * constructor used chooses the item template. A component row can open the component's info screen
 * by its server id.
 */
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class AssetComponentItemViewModel : ListLookupItemViewModel
    {
        private AssetComponent _assetComponent;
        private string _groupTitle;

        public AssetComponentItemViewModel(AssetComponent assetComponent)
            : base(ListLookupItemTemplateKey.FailedComponent)
        {
            Check.ArgumentNotNull(assetComponent, "AssetComponent");
            AssetComponent = assetComponent;
            ViewAssetComponentInfoCommand = new MvxCommand(ViewAssetComponentInfo);
        }

        /// <summary>
        /// Group header constructor: AssetComponent and ViewAssetComponentInfoCommand stay null, so
        /// a header row carries no info command.
        /// </summary>
        public AssetComponentItemViewModel(string groupTitle)
            : base(ListLookupItemTemplateKey.FailedComponentGroup)
        {
            Check.ArgumentNotNull(groupTitle, "groupTitle");
            GroupTitle = groupTitle;
        }

        public AssetComponent AssetComponent
        {
            get { return _assetComponent; }
            set { SetProperty(ref _assetComponent, value); }
        }

        public string GroupTitle
        {
            get { return _groupTitle; }
            set { SetProperty(ref _groupTitle, value); }
        }

        public IMvxCommand ViewAssetComponentInfoCommand { get; private set; }

        private void ViewAssetComponentInfo()
        {
            // Passes only the ServerId, so the next screen does not receive the component object
            // itself.
            Mxp.App.NavigationService().ShowAssetComponentInfo(AssetComponent.ServerId);
        }
    }
}
