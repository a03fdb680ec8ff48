/*
 * Builds the failure type lookup list from two sources: component-specific types fetched online
 * and global types from the offline store. Each non-empty source becomes a group starting with a
 * header item, online first. The two groups are combined with Merge, using a predicate that pairs
 * items by failure type ServerId. Online and offline errors are kept in separate notifications, so
 * a failed online call does not stop the offline lookup, and both sets are copied into the
 * returned result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Common;
using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.Services;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    public class FetchFailureTypesCommand : IFetchFailureTypesCommand
    {
        private readonly IOfflineStore _offlineStore;
        private readonly IOnlineLookupService _onlineLookupService;

        public FetchFailureTypesCommand(IOfflineStore offlineStore, IOnlineLookupService onlineLookupService)
        {
            _offlineStore = offlineStore;
            _onlineLookupService = onlineLookupService;
        }

        public async Task<ListLookupCommandResult<FailureTypeItemViewModel>> ExecuteAsync(FailureTypeLookupContext context)
        {
            var onlineResults = new Notification();
            var offlineResults = new Notification();
            var onlineItemViewModels = new List<FailureTypeItemViewModel>();
            NetworkState networkState = await Mxp.App.NetworkUtilities().CanConnectAsync(context.Operation, showNetworkStateMessages: true);

            // The online lookup runs only when a component is selected and the network is
            // connected; otherwise only global types appear.
            if (context.Criteria.ComponentId.HasValue
                && networkState == NetworkState.Connected)
            {
                var onlineFailureTypes = await _onlineLookupService.ComponentFailureTypeLookupAsync(
                                             context.Criteria.ComponentId.Value,
                                             context.Criteria.SearchPhrase,
                                             onlineResults,
                                             context.Operation,
                                             skipCount: context.Options.Paging.Skip,
                                             takeCount: context.Options.Paging.Take);
                // A header is added only when there are results, so an empty online search yields
                // no empty group. For example, two online types give three items: the header, then
                // both types.
                if (onlineResults.IsValid() && onlineFailureTypes.Count > 0)
                {
                    onlineItemViewModels.Add(new FailureTypeItemViewModel(AppResources.ComponentRelatedGroupHeader));
                    onlineItemViewModels.AddRange(
                        onlineFailureTypes.Select(x =>
                        {
                            return new FailureTypeItemViewModel(x);
                        }));
                }
            }

            // The offline fetch always runs, regardless of network state, and takes no paging
            // values, so Skip and Take apply only to the online list.
            var offlineFailureTypes = await _offlineStore.FailureTypes.FetchLookupFailureTypesAsync(
                                          context.Operation.Data.UserProfileConnectionId,
                                          offlineResults);
            var offlineItemViewModels = new List<FailureTypeItemViewModel>();
            if (offlineResults.IsValid() && offlineFailureTypes.Count > 0)
            {
                offlineItemViewModels.Add(new FailureTypeItemViewModel(AppResources.GlobalGroupHeader));
                offlineItemViewModels.AddRange(
                    offlineFailureTypes.Select(x =>
                        {
                            return new FailureTypeItemViewModel(x);
                        }));
            }

            var items = onlineItemViewModels.Merge(offlineItemViewModels, (first, second) => 
            {
                // Header items never match anything, and ServerId is compared only after both
                // sides are checked not to be headers.
                return 
                (first.LookupItemTemplateKey 
                    != ListLookupItemTemplateKey.FailureTypeGroup 
                    && second.LookupItemTemplateKey 
                    != ListLookupItemTemplateKey.FailureTypeGroup) && first.FailureType.ServerId == second.FailureType.ServerId;
            });

            // A fresh Notification collects both sets so the caller sees online and offline errors
            // together.
            var result = new Notification();
            result.AddRange(onlineResults);
            result.AddRange(offlineResults);
            return new ListLookupCommandResult<FailureTypeItemViewModel>(items) { Notification = result };
        }
    }
}
