/*
 * Loads the staff member lookup list for the user's profile connection from the offline store
 * only, with no network check, paging or header rows, wrapping each model in an item view model.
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
    public class FetchStaffMemberCommand : IFetchStaffMemberCommand
    {
        private readonly IOfflineStore _offlineStore;

        public FetchStaffMemberCommand(IOfflineStore offlineStore)
        {
            _offlineStore = offlineStore;
        }
 
        public async Task<ListLookupCommandResult<StaffMemberLookupItemViewModel>> ExecuteAsync(StaffMemberLookupContext context)
        {
            var results = new Notification();
            var models = await _offlineStore.StaffMembers.FetchLookupStaffMembersAsync(context.Operation.Data.UserProfileConnectionId, results);
            var itemViewModels = new List<StaffMemberLookupItemViewModel>();
            
            // On an invalid notification or no models the list stays empty; the store's
            // notification is returned as is so the caller can tell a failure from an empty list.
            if (results.IsValid() && models.Count > 0)
            {
                itemViewModels.AddRange(models.Select(x => new StaffMemberLookupItemViewModel(x)));
            }

            return new ListLookupCommandResult<StaffMemberLookupItemViewModel>(itemViewModels)
            {
                Notification = results
            };
        }
    }
}
