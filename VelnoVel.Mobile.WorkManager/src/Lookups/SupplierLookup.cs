/*
 * Defines the supplier list lookup. The criteria add a work order server id to the search phrase,
 * and the context carries them. The handler maps each SupplierItemViewModel to its Supplier model
 * and publishes a SupplierLookupCompletedEvent with the chosen LookupSupplier.
 */
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Lookups
{
    public class SupplierLookupCriteria : LookupCriteria
    {
        /// <summary>
        /// The work order id is a non-nullable server id, so the work order must have one before
        /// its suppliers can be searched.
        /// </summary>
        public SupplierLookupCriteria(string searchPhrase, long workOrderServerId) : base(searchPhrase)
        {
            WorkOrderServerId = workOrderServerId;
        }

        public long WorkOrderServerId { get; set; }
    }

    /// <summary>
    /// Suppliers for a work order (looked up online).
    /// </summary>
    public class SupplierLookupContext : ListLookupContext<SupplierLookupCriteria>
    {
        public SupplierLookupContext(string navigationKey, string viewTitle, bool searchOnlineOnly, SupplierLookupCriteria criteria, LookupOptions options)
            : base(navigationKey, viewTitle, searchOnlineOnly, criteria, options)
        {
        }
    }

    public interface ISupplierListLookupHandler : IListLookupHandler<SupplierItemViewModel, SupplierLookupContext>
    {
    }

    public class SupplierListLookupHandler : ListLookupHandler<SupplierItemViewModel, SupplierLookupContext, SupplierLookupCriteria>, ISupplierListLookupHandler
    {
        public SupplierListLookupHandler(IFetchSuppliersCommand lookupCommand) : base(lookupCommand)
        {
        }

        /// <summary>
        /// The model comes from Supplier, the same property PublishLookupCompleted wraps, so the
        /// listed item and the published item agree.
        /// </summary>
        protected override ILookupModel LookupModelOf(SupplierItemViewModel item) => item.Supplier;

        protected override void PublishLookupCompleted(SupplierItemViewModel selectedItem)
        {
            // The handler itself is the sender; selectedItem must not be null, since its Supplier
            // is read.
            Mxp.Messenger.Publish(new SupplierLookupCompletedEvent(this, new LookupCompletedEventArgs<LookupSupplier>(selectedItem.Supplier)));
        }
    }
}
