/*
 * Defines the staff member list lookup. The criteria hold only a search phrase, and the context
 * passes the online-only flag and options through unchanged. The handler maps each
 * StaffMemberLookupItemViewModel to its LookupStaffMember and, on selection, publishes a
 * StaffMemberLookupCompletedEvent carrying that member.
 */
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Lookups
{
    public class StaffMemberLookupCriteria : LookupCriteria
    {
        /// <summary>
        /// Adds nothing to LookupCriteria; the separate type gives the context and handler their
        /// own criteria type argument.
        /// </summary>
        public StaffMemberLookupCriteria(string searchPhrase) : base(searchPhrase)
        {
        }
    }

    /// <summary>
    /// Staff members stored on the device.
    /// </summary>
    public class StaffMemberLookupContext : ListLookupContext<StaffMemberLookupCriteria>
    {
        public StaffMemberLookupContext(string navigationKey, string viewTitle, bool searchOnlineOnly, StaffMemberLookupCriteria criteria, LookupOptions options)
            : base(navigationKey, viewTitle, searchOnlineOnly, criteria, options)
        {
        }
    }

    public interface IStaffMemberListLookupHandler : IListLookupHandler<StaffMemberLookupItemViewModel, StaffMemberLookupContext>
    {
    }

    public class StaffMemberListLookupHandler : ListLookupHandler<StaffMemberLookupItemViewModel, StaffMemberLookupContext, StaffMemberLookupCriteria>, IStaffMemberListLookupHandler
    {
        public StaffMemberListLookupHandler(IFetchStaffMemberCommand lookupCommand) : base(lookupCommand)
        {
        }

        /// <summary>
        /// The model is read from LookupStaffMember, the same property PublishLookupCompleted
        /// reads, so a rename there must follow in both places.
        /// </summary>
        protected override ILookupModel LookupModelOf(StaffMemberLookupItemViewModel item) => item.LookupStaffMember;

        protected override void PublishLookupCompleted(StaffMemberLookupItemViewModel selectedItem)
        {
            // selectedItem must not be null, since its LookupStaffMember is read to build the
            // event args.
            Mxp.Messenger.Publish(new StaffMemberLookupCompletedEvent(this, new LookupCompletedEventArgs<LookupStaffMember>(selectedItem.LookupStaffMember)));
        }
    }
}
