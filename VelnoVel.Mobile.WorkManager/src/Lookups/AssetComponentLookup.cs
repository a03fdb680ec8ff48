/*
 * Sets up the online lookup of one asset's components. The criteria carry the asset server id
 * beside the search phrase, the context is what the list screen opens with, and the handler runs
 * IFetchAssetComponentsCommand. When a component row is picked, the handler publishes
 * AssetComponentLookupCompletedEvent. Filtering and the search phrase handling come from
 * ListLookupHandler.
 */
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Lookups
{
    public class AssetComponentLookupCriteria : LookupCriteria
    {
        public AssetComponentLookupCriteria(string searchPhrase, long assetServerId) : base(searchPhrase)
        {
            // A plain long, so a caller always has to name an asset; the fetch command reads it
            // together with the search phrase.
            AssetServerId = assetServerId;
        }

        public long AssetServerId { get; set; }
    }

    /// <summary>
    /// Components of one asset (looked up online).
    /// </summary>
    public class AssetComponentLookupContext : ListLookupContext<AssetComponentLookupCriteria>
    {
        public AssetComponentLookupContext(string navigationKey, string viewTitle, bool searchOnlineOnly, AssetComponentLookupCriteria criteria, LookupOptions options)
            : base(navigationKey, viewTitle, searchOnlineOnly, criteria, options)
        {
        }
    }

    public interface IAssetComponentListLookupHandler : IListLookupHandler<AssetComponentItemViewModel, AssetComponentLookupContext>
    {
    }

    public class AssetComponentListLookupHandler : ListLookupHandler<AssetComponentItemViewModel, AssetComponentLookupContext, AssetComponentLookupCriteria>, IAssetComponentListLookupHandler
    {
        public AssetComponentListLookupHandler(IFetchAssetComponentsCommand lookupCommand) : base(lookupCommand)
        {
        }

        /// <summary>
        /// A row whose AssetComponent is null counts as a group header, so Filter keeps it only
        /// ahead of a matching row.
        /// </summary>
        protected override ILookupModel LookupModelOf(AssetComponentItemViewModel item) => item.AssetComponent;

        protected override void PublishLookupCompleted(AssetComponentItemViewModel selectedItem)
        {
            // RaiseLookupCompleted calls this only for rows with a model, so AssetComponent is not
            // null here.
            Mxp.Messenger.Publish(new AssetComponentLookupCompletedEvent(this, new LookupCompletedEventArgs<AssetComponent>(selectedItem.AssetComponent)));
        }
    }
}
