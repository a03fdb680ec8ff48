/*
 * Loads the time loss reasons for the user's profile connection from the offline store only, with
 * no network check, paging or grouping, and wraps each model in an item view model.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    public class FetchTimeLossReasonsCommand : IFetchTimeLossReasonsCommand
    {
        private readonly IOfflineStore _offlineStore;

        public FetchTimeLossReasonsCommand(IOfflineStore offlineStore)
        {
            _offlineStore = offlineStore;
        }
 
        public async Task<ListLookupCommandResult<TimeLossReasonItemViewModel>> ExecuteAsync(TimeLossReasonLookupContext context)
        {
            var offlineResults = new Notification();
            var offlineModels = await _offlineStore.TimeLossReasons.FetchLookupTimeLossReasonsAsync(context.Operation.Data.UserProfileConnectionId, offlineResults);
            var offlineItemViewModels = new List<TimeLossReasonItemViewModel>();
            
            // An invalid notification or zero models leaves the list empty; the notification is
            // returned either way, so the caller can tell a failure from no data.
            if (offlineResults.IsValid() && offlineModels.Count > 0)
            {
                offlineItemViewModels.AddRange(offlineModels.Select(x => new TimeLossReasonItemViewModel(x)));
            }

            return new ListLookupCommandResult<TimeLossReasonItemViewModel>(offlineItemViewModels)
            {
                Notification = offlineResults
            };
        }
    }
}
