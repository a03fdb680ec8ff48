/*
 * Holds a bindable flag for whether labour can be added, raising change notification through
 * SetProperty.
 */
using VelnoVel.Mobile.Core.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class WorkOrderLabourStateRules : BindableObject
    {
        private bool _canAddLabour;
        public bool CanAddLabour { get { return _canAddLabour; } set { SetProperty(ref _canAddLabour, value); } }
    }
}
