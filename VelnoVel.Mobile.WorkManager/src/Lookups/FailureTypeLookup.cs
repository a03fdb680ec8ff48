/*
 * Sets up the lookup of failure types for failure analysis. The criteria add an optional failed
 * component id to the search phrase. The handler runs IFetchFailureTypesCommand and, once a row is
 * picked, publishes FailureTypeLookupCompletedEvent with its LookupFailureType. Filtering and the
 * search phrase handling come from ListLookupHandler.
 */
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Lookups
{
    public class FailureTypeLookupCriteria : LookupCriteria
    {
        public FailureTypeLookupCriteria(string searchPhrase, long? componentId) : base(searchPhrase)
        {
            // Nullable, so a lookup can be opened with no component chosen yet.
            ComponentId = componentId;
        }

        public long? ComponentId { get; set; }
    }

    /// <summary>
    /// Failure types, optionally of one failed component.
    /// </summary>
    public class FailureTypeLookupContext : ListLookupContext<FailureTypeLookupCriteria>
    {
        public FailureTypeLookupContext(string navigationKey, string viewTitle, bool searchOnlineOnly, FailureTypeLookupCriteria criteria, LookupOptions options)
            : base(navigationKey, viewTitle, searchOnlineOnly, criteria, options)
        {
        }
    }

    public interface IFailureTypeListLookupHandler : IListLookupHandler<FailureTypeItemViewModel, FailureTypeLookupContext>
    {
    }

    public class FailureTypeListLookupHandler : ListLookupHandler<FailureTypeItemViewModel, FailureTypeLookupContext, FailureTypeLookupCriteria>, IFailureTypeListLookupHandler
    {
        public FailureTypeListLookupHandler(IFetchFailureTypesCommand lookupCommand) : base(lookupCommand)
        {
        }

        /// <summary>
        /// A null FailureType marks a group header; Filter keeps such a row only ahead of a
        /// matching one.
        /// </summary>
        protected override ILookupModel LookupModelOf(FailureTypeItemViewModel item) => item.FailureType;

        protected override void PublishLookupCompleted(FailureTypeItemViewModel selectedItem)
        {
            // RaiseLookupCompleted has already skipped header rows, so FailureType is not null
            // here.
            Mxp.Messenger.Publish(new FailureTypeLookupCompletedEvent(this, new LookupCompletedEventArgs<LookupFailureType>(selectedItem.FailureType)));
        }
    }
}
