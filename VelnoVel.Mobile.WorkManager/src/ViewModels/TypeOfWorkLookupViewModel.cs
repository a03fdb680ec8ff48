/*
 * Lookup screen for types of work that passes its handler straight to the generic list-lookup
 * base, with TypeOfWorkItemViewModel as the row type.
 */
using VelnoVel.Mobile.WorkManager.Lookups;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class TypeOfWorkLookupViewModel :
        ListLookupViewModel<TypeOfWorkItemViewModel, TypeOfWorkLookupContext>
    {
        #region Constructors **************************************************

        public TypeOfWorkLookupViewModel(
            ITypeOfWorkListLookupHandler lookupHandler)
            : base(lookupHandler)
        {

        }

        #endregion
    }
}
