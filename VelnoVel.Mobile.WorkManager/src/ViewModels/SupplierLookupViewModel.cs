/*
 * Specialises the generic list lookup for supplier rows and context, passing the supplier handler
 * to the base.
 */
namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    using Lookups;

    public class SupplierLookupViewModel : ListLookupViewModel<SupplierItemViewModel, SupplierLookupContext>
    {
        #region  Constructors

        public SupplierLookupViewModel(ISupplierListLookupHandler lookupHandler)
            : base(lookupHandler)
        {
        }

        #endregion
    }
}
