/*
 * Lookup view model for repair type items, passing the repair-type lookup handler to the generic
 * list lookup base.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Lookups;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class RepairTypeLookupViewModel : ListLookupViewModel<RepairTypeItemViewModel, RepairTypeLookupContext>
    {
        public RepairTypeLookupViewModel(IRepairTypeListLookupHandler lookupHandler)
            : base(lookupHandler)
        {
        }
    }
}
