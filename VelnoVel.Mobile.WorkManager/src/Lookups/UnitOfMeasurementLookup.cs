/*
 * Defines the unit of measurement list lookup. The criteria add a work order server id to the
 * search phrase, and the context carries them along with the online-only flag and options. The
 * handler maps each UnitOfMeasurementItemViewModel to its UnitOfMeasurement and, once an item is
 * picked, publishes a UnitOfMeasurementLookupCompletedEvent carrying that LookupUnitOfMeasurement.
 */
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Lookups
{
    public class UnitOfMeasurementLookupCriteria : LookupCriteria
    {
        /// <summary>
        /// The work order id is a non-nullable server id, so a work order must already have its
        /// server id before its units can be searched.
        /// </summary>
        public UnitOfMeasurementLookupCriteria(string searchPhrase, long workOrderServerId) : base(searchPhrase)
        {
            WorkOrderServerId = workOrderServerId;
        }

        public long WorkOrderServerId { get; set; }
    }

    /// <summary>
    /// Units of measurement for a work order (looked up online).
    /// </summary>
    public class UnitOfMeasurementLookupContext : ListLookupContext<UnitOfMeasurementLookupCriteria>
    {
        public UnitOfMeasurementLookupContext(string navigationKey, string viewTitle, bool searchOnlineOnly, UnitOfMeasurementLookupCriteria criteria, LookupOptions options)
            : base(navigationKey, viewTitle, searchOnlineOnly, criteria, options)
        {
        }
    }

    public interface IUnitOfMeasurementListLookupHandler : IListLookupHandler<UnitOfMeasurementItemViewModel, UnitOfMeasurementLookupContext>
    {
    }

    public class UnitOfMeasurementListLookupHandler : ListLookupHandler<UnitOfMeasurementItemViewModel, UnitOfMeasurementLookupContext, UnitOfMeasurementLookupCriteria>, IUnitOfMeasurementListLookupHandler
    {
        public UnitOfMeasurementListLookupHandler(IFetchUnitsOfMeasurementCommand lookupCommand) : base(lookupCommand)
        {
        }

        /// <summary>
        /// The model comes from UnitOfMeasurement, the same property PublishLookupCompleted wraps,
        /// so the listed item and the published item agree.
        /// </summary>
        protected override ILookupModel LookupModelOf(UnitOfMeasurementItemViewModel item) => item.UnitOfMeasurement;

        protected override void PublishLookupCompleted(UnitOfMeasurementItemViewModel selectedItem)
        {
            // The handler itself is the sender; selectedItem must not be null, since its
            // UnitOfMeasurement is read to build the event args.
            Mxp.Messenger.Publish(new UnitOfMeasurementLookupCompletedEvent(this, new LookupCompletedEventArgs<LookupUnitOfMeasurement>(selectedItem.UnitOfMeasurement)));
        }
    }
}
