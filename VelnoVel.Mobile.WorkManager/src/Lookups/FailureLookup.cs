/*
 * Sets up the lookup of failures for failure analysis. The criteria narrow the search phrase by an
 * optional failed component id and an optional failure type server id. The handler runs
 * IFetchFailuresCommand and, for a picked row, publishes FailureLookupCompletedEvent with its
 * LookupFailure. Filtering and the search phrase handling come from ListLookupHandler.
 */
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Lookups
{
    public class FailureLookupCriteria : LookupCriteria
    {
        public FailureLookupCriteria(string searchPhrase, long? componentId, long? failureTypeServerId) : base(searchPhrase)
        {
            // Both ids are nullable; what a null does to the search is decided by the fetch
            // command.
            ComponentId = componentId;
            FailureTypeServerId = failureTypeServerId;
        }

        public long? ComponentId { get; set; }

        public long? FailureTypeServerId { get; set; }
    }

    /// <summary>
    /// Failures, optionally of one failed component and failure type.
    /// </summary>
    public class FailureLookupContext : ListLookupContext<FailureLookupCriteria>
    {
        public FailureLookupContext(string navigationKey, string viewTitle, bool searchOnlineOnly, FailureLookupCriteria criteria, LookupOptions options)
            : base(navigationKey, viewTitle, searchOnlineOnly, criteria, options)
        {
        }
    }

    public interface IFailureListLookupHandler : IListLookupHandler<FailureItemViewModel, FailureLookupContext>
    {
    }

    public class FailureListLookupHandler : ListLookupHandler<FailureItemViewModel, FailureLookupContext, FailureLookupCriteria>, IFailureListLookupHandler
    {
        public FailureListLookupHandler(IFetchFailuresCommand lookupCommand) : base(lookupCommand)
        {
        }

        /// <summary>
        /// A null Failure marks a group header, which Filter keeps only before a matching row and
        /// RaiseLookupCompleted never announces.
        /// </summary>
        protected override ILookupModel LookupModelOf(FailureItemViewModel item) => item.Failure;

        protected override void PublishLookupCompleted(FailureItemViewModel selectedItem)
        {
            // Only reached for rows with a model, so Failure is not null in the event.
            Mxp.Messenger.Publish(new FailureLookupCompletedEvent(this, new LookupCompletedEventArgs<LookupFailure>(selectedItem.Failure)));
        }
    }
}
