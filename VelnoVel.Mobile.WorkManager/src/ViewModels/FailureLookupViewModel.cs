using VelnoVel.Mobile.WorkManager.Lookups;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    /// <summary>
    /// Pick list of failures; all loading and filtering is done by the injected handler through the
    /// base class.
    /// </summary>
    public class FailureLookupViewModel : ListLookupViewModel<FailureItemViewModel, FailureLookupContext>
    {
        public FailureLookupViewModel(IFailureListLookupHandler lookupHandler)
            : base(lookupHandler)
        {
        }
    }
}
