/*
 * Contract for a searchable, refreshable list of time loss reasons. When an item is chosen,
 * AssignTimeLossReasonCommand runs with that item view model as its parameter.
 */
using MvvmCross.Commands;
using VelnoVel.Mobile.Core.ViewModels;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface IDowntimeTimeLossReasonLookupViewModel : IMxpViewModel
    {
        IMvxCommand<TimeLossReasonItemViewModel> AssignTimeLossReasonCommand { get; }
        IMvxAsyncCommand RefreshTimeLossReasonsCommand { get; }
        bool SearchOpen { get; set; }
        string SearchText { get; set; }
    }
}
