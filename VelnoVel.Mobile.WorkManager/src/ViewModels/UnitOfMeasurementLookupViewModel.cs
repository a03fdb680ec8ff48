/*
 * Lookup screen for units of measurement that forwards its handler to the generic list-lookup
 * base, with UnitOfMeasurementItemViewModel as the row type.
 */
using VelnoVel.Mobile.WorkManager.Lookups;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class UnitOfMeasurementLookupViewModel :
        ListLookupViewModel<UnitOfMeasurementItemViewModel, UnitOfMeasurementLookupContext>
    {
        #region Constructors **************************************************

        public UnitOfMeasurementLookupViewModel(
            IUnitOfMeasurementListLookupHandler lookupHandler)
            : base(lookupHandler)
        {

        }

        #endregion
    }
}
