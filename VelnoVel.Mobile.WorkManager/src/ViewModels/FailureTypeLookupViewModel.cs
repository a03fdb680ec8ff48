using VelnoVel.Mobile.WorkManager.Lookups;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    /// <summary>
    /// Pick list of failure types; all loading and filtering is done by the injected handler through the
    /// base class.
    /// </summary>
    public class FailureTypeLookupViewModel : ListLookupViewModel<FailureTypeItemViewModel, FailureTypeLookupContext>
    {
        public FailureTypeLookupViewModel(IFailureTypeListLookupHandler lookupHandler)
            : base(lookupHandler)
        {
        }
    }
}
