/*
 * Exposes the observable collection of work order error item view models, with no setter and no
 * commands.
 */
using System.Collections.ObjectModel;
using VelnoVel.Mobile.Core.ViewModels;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface IWorkOrderErrorsViewModel : IMxpViewModel
    {
        ObservableCollection<WorkOrderErrorItemViewModel> Errors { get; }
    }
}
