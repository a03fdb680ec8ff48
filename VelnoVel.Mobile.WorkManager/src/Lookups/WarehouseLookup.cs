/*
 * Defines the warehouse list lookup. The criteria add a work order server id to the search phrase,
 * and the context carries them. The handler maps each WarehousesItemViewModel to its Warehouse
 * model and publishes a WarehouseLookupCompletedEvent with the chosen LookupWarehouse once a
 * selection is made.
 */
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Lookups
{
    public class WarehouseLookupCriteria : LookupCriteria
    {
        /// <summary>
        /// The work order id is a non-nullable server id, so the work order must have one before
        /// its warehouses can be searched.
        /// </summary>
        public WarehouseLookupCriteria(string searchPhrase, long workOrderServerId) : base(searchPhrase)
        {
            WorkOrderServerId = workOrderServerId;
        }

        public long WorkOrderServerId { get; set; }
    }

    /// <summary>
    /// Warehouses for a work order (looked up online).
    /// </summary>
    public class WarehouseLookupContext : ListLookupContext<WarehouseLookupCriteria>
    {
        public WarehouseLookupContext(string navigationKey, string viewTitle, bool searchOnlineOnly, WarehouseLookupCriteria criteria, LookupOptions options)
            : base(navigationKey, viewTitle, searchOnlineOnly, criteria, options)
        {
        }
    }

    public interface IWarehouseListLookupHandler : IListLookupHandler<WarehousesItemViewModel, WarehouseLookupContext>
    {
    }

    public class WarehouseListLookupHandler : ListLookupHandler<WarehousesItemViewModel, WarehouseLookupContext, WarehouseLookupCriteria>, IWarehouseListLookupHandler
    {
        public WarehouseListLookupHandler(IFetchWarehousesCommand lookupCommand) : base(lookupCommand)
        {
        }

        /// <summary>
        /// The model comes from Warehouse, the same property PublishLookupCompleted wraps, so the
        /// listed item and the published item agree.
        /// </summary>
        protected override ILookupModel LookupModelOf(WarehousesItemViewModel item) => item.Warehouse;

        protected override void PublishLookupCompleted(WarehousesItemViewModel selectedItem)
        {
            // The handler itself is the sender; selectedItem must not be null, because its
            // Warehouse is read.
            Mxp.Messenger.Publish(new WarehouseLookupCompletedEvent(this, new LookupCompletedEventArgs<LookupWarehouse>(selectedItem.Warehouse)));
        }
    }
}
