/*
 * Defines the type of work list lookup. The criteria hold only a search phrase, and the context
 * passes the online-only flag and options through. The handler maps each TypeOfWorkItemViewModel
 * to its LookupTypeOfWork and publishes a TypeOfWorkLookupCompletedEvent with that model when one
 * is picked.
 */
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Lookups
{
    public class TypeOfWorkLookupCriteria : LookupCriteria
    {
        /// <summary>
        /// Adds nothing to LookupCriteria; the separate type gives the context and handler their
        /// own criteria type argument.
        /// </summary>
        public TypeOfWorkLookupCriteria(string searchPhrase) : base(searchPhrase)
        {
        }
    }

    /// <summary>
    /// Types of work stored on the device.
    /// </summary>
    public class TypeOfWorkLookupContext : ListLookupContext<TypeOfWorkLookupCriteria>
    {
        public TypeOfWorkLookupContext(string navigationKey, string viewTitle, bool searchOnlineOnly, TypeOfWorkLookupCriteria criteria, LookupOptions options)
            : base(navigationKey, viewTitle, searchOnlineOnly, criteria, options)
        {
        }
    }

    public interface ITypeOfWorkListLookupHandler : IListLookupHandler<TypeOfWorkItemViewModel, TypeOfWorkLookupContext>
    {
    }

    public class TypeOfWorkListLookupHandler : ListLookupHandler<TypeOfWorkItemViewModel, TypeOfWorkLookupContext, TypeOfWorkLookupCriteria>, ITypeOfWorkListLookupHandler
    {
        public TypeOfWorkListLookupHandler(IFetchTypesOfWorkCommand lookupCommand) : base(lookupCommand)
        {
        }

        /// <summary>
        /// The model comes from LookupTypeOfWork, the same property PublishLookupCompleted reads,
        /// so the listed item and the published item agree.
        /// </summary>
        protected override ILookupModel LookupModelOf(TypeOfWorkItemViewModel item) => item.LookupTypeOfWork;

        protected override void PublishLookupCompleted(TypeOfWorkItemViewModel selectedItem)
        {
            // The handler itself is the sender; selectedItem must not be null, because its
            // LookupTypeOfWork is read.
            Mxp.Messenger.Publish(new TypeOfWorkLookupCompletedEvent(this, new LookupCompletedEventArgs<LookupTypeOfWork>(selectedItem.LookupTypeOfWork)));
        }
    }
}
