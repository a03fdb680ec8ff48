/*
 * Wires up the repair type list lookup. The context carries RootCauseLookupCriteria, so a repair
 * type search is narrowed by the same search phrase and optional component id as a root cause
 * search. The handler maps each RepairTypeItemViewModel to its RepairType model and, once an item
 * is picked, publishes a RepairTypeLookupCompletedEvent carrying that model.
 */
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Lookups
{
    /// <summary>
    /// Repair types; they are searched with the root cause criteria (an optional failed component).
    /// </summary>
    public class RepairTypeLookupContext : ListLookupContext<RootCauseLookupCriteria>
    {
        public RepairTypeLookupContext(string navigationKey, string viewTitle, bool searchOnlineOnly, RootCauseLookupCriteria criteria, LookupOptions options)
            : base(navigationKey, viewTitle, searchOnlineOnly, criteria, options)
        {
        }
    }

    public interface IRepairTypeListLookupHandler : IListLookupHandler<RepairTypeItemViewModel, RepairTypeLookupContext>
    {
    }

    public class RepairTypeListLookupHandler : ListLookupHandler<RepairTypeItemViewModel, RepairTypeLookupContext, RootCauseLookupCriteria>, IRepairTypeListLookupHandler
    {
        /// <summary>
        /// The fetch command is only handed to the base handler; this class adds no search logic of
        /// its own.
        /// </summary>
        public RepairTypeListLookupHandler(IFetchRepairTypesCommand lookupCommand) : base(lookupCommand)
        {
        }

        protected override ILookupModel LookupModelOf(RepairTypeItemViewModel item) => item.RepairType;

        protected override void PublishLookupCompleted(RepairTypeItemViewModel selectedItem)
        {
            // The handler itself is the sender; selectedItem must not be null, because its
            // RepairType is read to build the event args.
            Mxp.Messenger.Publish(new RepairTypeLookupCompletedEvent(this, new LookupCompletedEventArgs<LookupRepairType>(selectedItem.RepairType)));
        }
    }
}
