/*
 * Defines the root cause list lookup. The criteria add an optional component id to the search
 * phrase, and the context carries those criteria. The handler maps each RootCauseItemViewModel to
 * its RootCause model and publishes a RootCauseLookupCompletedEvent with the chosen model. The
 * same criteria class also serves the repair type lookup, so a change to it affects both searches.
 */
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Lookups
{
    public class RootCauseLookupCriteria : LookupCriteria
    {
        /// <summary>
        /// The search phrase goes to LookupCriteria; only the component id is kept here.
        /// </summary>
        public RootCauseLookupCriteria(string searchPhrase, long? componentId) : base(searchPhrase)
        {
            ComponentId = componentId;
        }

        public long? ComponentId { get; set; }
    }

    /// <summary>
    /// Root causes, optionally of one failed component.
    /// </summary>
    public class RootCauseLookupContext : ListLookupContext<RootCauseLookupCriteria>
    {
        public RootCauseLookupContext(string navigationKey, string viewTitle, bool searchOnlineOnly, RootCauseLookupCriteria criteria, LookupOptions options)
            : base(navigationKey, viewTitle, searchOnlineOnly, criteria, options)
        {
        }
    }

    public interface IRootCauseListLookupHandler : IListLookupHandler<RootCauseItemViewModel, RootCauseLookupContext>
    {
    }

    public class RootCauseListLookupHandler : ListLookupHandler<RootCauseItemViewModel, RootCauseLookupContext, RootCauseLookupCriteria>, IRootCauseListLookupHandler
    {
        public RootCauseListLookupHandler(IFetchRootCausesCommand lookupCommand) : base(lookupCommand)
        {
        }

        protected override ILookupModel LookupModelOf(RootCauseItemViewModel item) => item.RootCause;

        protected override void PublishLookupCompleted(RootCauseItemViewModel selectedItem)
        {
            // The handler itself is the sender, and the event args wrap the selected item's
            // RootCause, so selectedItem must not be null.
            Mxp.Messenger.Publish(new RootCauseLookupCompletedEvent(this, new LookupCompletedEventArgs<LookupRootCause>(selectedItem.RootCause)));
        }
    }
}
