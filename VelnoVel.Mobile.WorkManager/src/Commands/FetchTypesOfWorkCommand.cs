/*
 * Loads the types of work for the user's profile connection from the offline store only, with no
 * network check, paging or grouping, and wraps each model in an item view model.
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
    public class FetchTypesOfWorkCommand : IFetchTypesOfWorkCommand
    {
        private readonly IOfflineStore _offlineStore;

        public FetchTypesOfWorkCommand(IOfflineStore offlineStore)
        {
            _offlineStore = offlineStore;
        }
 
        public async Task<ListLookupCommandResult<TypeOfWorkItemViewModel>> ExecuteAsync(TypeOfWorkLookupContext context)
        {
            var results = new Notification();
            var models = await _offlineStore.TypesOfWork.FetchLookupTypesOfWorkAsync(context.Operation.Data.UserProfileConnectionId, results);
            var itemViewModels = new List<TypeOfWorkItemViewModel>();
            
            // Rows are added only for a valid, non-empty fetch; otherwise an empty list goes back
            // with the store's notification so a failure can be reported.
            if (results.IsValid() && models.Count > 0)
            {
                itemViewModels.AddRange(models.Select(x => new TypeOfWorkItemViewModel(x)));
            }

            return new ListLookupCommandResult<TypeOfWorkItemViewModel>(itemViewModels)
            {
                Notification = results
            };
        }
    }
}
