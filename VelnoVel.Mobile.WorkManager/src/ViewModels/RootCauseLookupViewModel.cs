/*
 * Lookup view model for root cause items, passing the root-cause lookup handler to the generic
 * list lookup base.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Lookups;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class RootCauseLookupViewModel : ListLookupViewModel<RootCauseItemViewModel, RootCauseLookupContext>
    {
        public RootCauseLookupViewModel(IRootCauseListLookupHandler lookupHandler)
            : base(lookupHandler)
        {
        }
    }
}
