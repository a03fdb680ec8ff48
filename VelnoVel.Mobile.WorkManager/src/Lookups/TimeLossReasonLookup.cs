/*
 * Defines the time loss reason list lookup. The criteria hold only a search phrase, and the
 * context carries them. The handler maps each TimeLossReasonItemViewModel to its TimeLossReason
 * and publishes a TimeLossReasonLookupCompletedEvent with it. This context is the only one among
 * these lookups whose constructor takes no searchOnlineOnly argument.
 */
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Lookups
{
    public class TimeLossReasonLookupCriteria : LookupCriteria
    {
        /// <summary>
        /// Adds nothing to LookupCriteria; the separate type gives the context and handler their
        /// own criteria type argument.
        /// </summary>
        public TimeLossReasonLookupCriteria(string searchPhrase) : base(searchPhrase)
        {
        }
    }

    /// <summary>
    /// Time loss reasons stored on the device; searched on the device.
    /// </summary>
    public class TimeLossReasonLookupContext : ListLookupContext<TimeLossReasonLookupCriteria>
    {
        /// <summary>
        /// searchOnlineOnly is fixed to false for the base, so callers cannot ask for an
        /// online-only search of time loss reasons.
        /// </summary>
        public TimeLossReasonLookupContext(string navigationKey, string viewTitle, TimeLossReasonLookupCriteria criteria, LookupOptions options)
            : base(navigationKey, viewTitle, false, criteria, options)
        {
        }
    }

    public interface ITimeLossReasonListLookupHandler : IListLookupHandler<TimeLossReasonItemViewModel, TimeLossReasonLookupContext>
    {
    }

    public class TimeLossReasonListLookupHandler : ListLookupHandler<TimeLossReasonItemViewModel, TimeLossReasonLookupContext, TimeLossReasonLookupCriteria>, ITimeLossReasonListLookupHandler
    {
        public TimeLossReasonListLookupHandler(IFetchTimeLossReasonsCommand lookupCommand) : base(lookupCommand)
        {
        }

        protected override ILookupModel LookupModelOf(TimeLossReasonItemViewModel item) => item.TimeLossReason;

        protected override void PublishLookupCompleted(TimeLossReasonItemViewModel selectedItem)
        {
            // The event args wrap the selected item's TimeLossReason; selectedItem must not be
            // null.
            Mxp.Messenger.Publish(new TimeLossReasonLookupCompletedEvent(this, new LookupCompletedEventArgs<LookupTimeLossReason>(selectedItem.TimeLossReason)));
        }
    }
}
