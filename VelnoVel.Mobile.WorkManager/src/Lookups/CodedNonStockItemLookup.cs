/*
 * Sets up the online lookup of coded non-stock items. The criteria hold the work order server id
 * and the warehouse id beside the search phrase. The handler runs IFetchCodedNonStockItemsCommand,
 * and for a picked item it publishes CodedNonStockItemLookupCompletedEvent carrying the item's
 * LookupCodedNonStockItem model. Filtering on code or description and the search phrase handling
 * come from ListLookupHandler.
 */
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Lookups
{
    public class CodedNonStockItemLookupCriteria : LookupCriteria
    {
        public CodedNonStockItemLookupCriteria(string searchPhrase, long workOrderServerId, long warehouseId) : base(searchPhrase)
        {
            // Both ids are plain longs, so every lookup names one work order and one warehouse for
            // the fetch command.
            WorkOrderServerId = workOrderServerId;
            WarehouseId = warehouseId;
        }

        public long WorkOrderServerId { get; set; }

        public long WarehouseId { get; set; }
    }

    /// <summary>
    /// Coded non-stock items of one warehouse for a work order (looked up online).
    /// </summary>
    public class CodedNonStockItemLookupContext : ListLookupContext<CodedNonStockItemLookupCriteria>
    {
        public CodedNonStockItemLookupContext(string navigationKey, string viewTitle, bool searchOnlineOnly, CodedNonStockItemLookupCriteria criteria, LookupOptions options)
            : base(navigationKey, viewTitle, searchOnlineOnly, criteria, options)
        {
        }
    }

    public interface ICodedNonStockItemListLookupHandler : IListLookupHandler<CodedNonStockItemItemViewModel, CodedNonStockItemLookupContext>
    {
    }

    public class CodedNonStockItemListLookupHandler : ListLookupHandler<CodedNonStockItemItemViewModel, CodedNonStockItemLookupContext, CodedNonStockItemLookupCriteria>, ICodedNonStockItemListLookupHandler
    {
        public CodedNonStockItemListLookupHandler(IFetchCodedNonStockItemsCommand lookupCommand) : base(lookupCommand)
        {
        }

        /// <summary>
        /// A null CodedNonStockItem marks a group header; both Filter and RaiseLookupCompleted
        /// depend on this test.
        /// </summary>
        protected override ILookupModel LookupModelOf(CodedNonStockItemItemViewModel item) => item.CodedNonStockItem;

        protected override void PublishLookupCompleted(CodedNonStockItemItemViewModel selectedItem)
        {
            // Subscribers receive the model and not the row view model; a header row never reaches
            // this call.
            Mxp.Messenger.Publish(new CodedNonStockItemLookupCompletedEvent(this, new LookupCompletedEventArgs<LookupCodedNonStockItem>(selectedItem.CodedNonStockItem)));
        }
    }
}
