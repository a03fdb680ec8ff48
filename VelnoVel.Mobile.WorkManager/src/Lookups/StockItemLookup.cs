/*
 * Defines the stock item list lookup. The criteria pair the search phrase with a work order server
 * id and a warehouse id, and the context carries them. The handler maps each
 * StockItemItemViewModel to its StockItem and publishes a StockItemLookupCompletedEvent with it
 * once an item is chosen. Unlike the other lookups, the event args are typed on StockItem rather
 * than on a Lookup-prefixed model.
 */
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Lookups
{
    public class StockItemLookupCriteria : LookupCriteria
    {
        /// <summary>
        /// Both ids are non-nullable longs, so a caller must have the work order's server id and
        /// the warehouse before it can build these criteria.
        /// </summary>
        public StockItemLookupCriteria(string searchPhrase, long workOrderServerId, long warehouseId) : base(searchPhrase)
        {
            WorkOrderServerId = workOrderServerId;
            WarehouseId = warehouseId;
        }

        public long WorkOrderServerId { get; set; }

        public long WarehouseId { get; set; }
    }

    /// <summary>
    /// Stock items of one warehouse for a work order (looked up online).
    /// </summary>
    public class StockItemLookupContext : ListLookupContext<StockItemLookupCriteria>
    {
        public StockItemLookupContext(string navigationKey, string viewTitle, bool searchOnlineOnly, StockItemLookupCriteria criteria, LookupOptions options)
            : base(navigationKey, viewTitle, searchOnlineOnly, criteria, options)
        {
        }
    }

    public interface IStockItemListLookupHandler : IListLookupHandler<StockItemItemViewModel, StockItemLookupContext>
    {
    }

    public class StockItemListLookupHandler : ListLookupHandler<StockItemItemViewModel, StockItemLookupContext, StockItemLookupCriteria>, IStockItemListLookupHandler
    {
        public StockItemListLookupHandler(IFetchStockItemsCommand lookupCommand) : base(lookupCommand)
        {
        }

        protected override ILookupModel LookupModelOf(StockItemItemViewModel item) => item.StockItem;

        protected override void PublishLookupCompleted(StockItemItemViewModel selectedItem)
        {
            // The handler itself is the sender; selectedItem must not be null, because its
            // StockItem is read.
            Mxp.Messenger.Publish(new StockItemLookupCompletedEvent(this, new LookupCompletedEventArgs<StockItem>(selectedItem.StockItem)));
        }
    }
}
