/*
 * Builds the failure lookup list in the same way as the failure type lookup. Component failures
 * are fetched online and placed under one group header, and global failures come from the offline
 * store under another. Both are narrowed by the chosen FailureTypeServerId. The groups are
 * combined with Merge using a predicate that pairs non-header items by failure ServerId, and the
 * online and offline notifications are joined into the result. The awaits use
 * ConfigureAwait(false), so the code after them may continue off the calling context.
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
    public class FetchFailuresCommand : IFetchFailuresCommand
    {
        private readonly IOfflineStore _offlineStore;
        private readonly IOnlineLookupService _onlineLookupService;

        public FetchFailuresCommand(IOfflineStore offlineStore, IOnlineLookupService onlineLookupService)
        {
            _offlineStore = offlineStore;
            _onlineLookupService = onlineLookupService;
        }

        public async Task<ListLookupCommandResult<FailureItemViewModel>> ExecuteAsync(FailureLookupContext context)
        {
            var onlineResults = new Notification();
            var offlineResults = new Notification();
            var onlineItemViewModels = new List<FailureItemViewModel>();
            NetworkState networkState = await Mxp.App.NetworkUtilities().CanConnectAsync(context.Operation, showNetworkStateMessages: true);

            // Online results need both a component id and a connection; if either is missing, the
            // list holds only global failures.
            if (context.Criteria.ComponentId.HasValue
                && networkState == NetworkState.Connected)
            {
                // FailureTypeServerId is passed to both the online and the offline lookups, so the
                // two groups are filtered by the same failure type.
                var onlineFailures = await _onlineLookupService.ComponentFailureLookupAsync(
                                             context.Criteria.ComponentId.Value,
                                             context.Criteria.FailureTypeServerId,
                                             context.Criteria.SearchPhrase,
                                             onlineResults,
                                             context.Operation,
                                             skipCount: context.Options.Paging.Skip,
                                             takeCount: context.Options.Paging.Take).ConfigureAwait(continueOnCapturedContext: false);
                // A group header is added only for a non-empty result, so with online errors or no
                // matches the online group is left out.
                if (onlineResults.IsValid() && onlineFailures.Count > 0)
                {
                    onlineItemViewModels.Add(new FailureItemViewModel(AppResources.ComponentRelatedGroupHeader));
                    onlineItemViewModels.AddRange(
                        onlineFailures.Select(x =>
                        {
                            return new FailureItemViewModel(x);
                        }));
                }
            }


            // This offline query runs even if the online one failed, because its errors go to a
            // separate Notification.
            var offlineFailures = await _offlineStore.Failures.FetchLookupFailuresAsync(
                                      context.Operation.Data.UserProfileConnectionId,
                                      context.Criteria.FailureTypeServerId,
                                      offlineResults).ConfigureAwait(continueOnCapturedContext: false);
            var offlineItemViewModels = new List<FailureItemViewModel>();
            if (offlineResults.IsValid() && offlineFailures.Count > 0)
            {
                offlineItemViewModels.Add(new FailureItemViewModel(AppResources.GlobalGroupHeader));
                offlineItemViewModels.AddRange(
                    offlineFailures.Select(x =>
                        {
                            return new FailureItemViewModel(x);
                        }));
            }

            // The predicate first rules out header items on either side, then compares
            // Failure.ServerId, so headers are never treated as the same item.
            var items = onlineItemViewModels.Merge(offlineItemViewModels, (first, second) =>
            {
                return
                (first.LookupItemTemplateKey
                    != ListLookupItemTemplateKey.FailureGroup
                    && second.LookupItemTemplateKey
                    != ListLookupItemTemplateKey.FailureGroup) && first.Failure.ServerId == second.Failure.ServerId;
            });

            var result = new Notification();
            result.AddRange(onlineResults);
            result.AddRange(offlineResults);
            return new ListLookupCommandResult<FailureItemViewModel>(items) { Notification = result };
        }
    }
}
