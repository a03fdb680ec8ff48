using VelnoVel.Mobile.WorkManager.Lookups;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    /// <summary>
    /// Pick list of time loss reasons; all loading and filtering is done by the injected handler through the
    /// base class.
    /// </summary>
    public class TimeLossReasonLookupViewModel : ListLookupViewModel<TimeLossReasonItemViewModel, TimeLossReasonLookupContext>
    {
        public TimeLossReasonLookupViewModel(ITimeLossReasonListLookupHandler lookupHandler)
            : base(lookupHandler)
        {
        }
    }
}
