/*
 * Builds the root cause lookup list by combining a component-specific online page with the user's
 * offline root causes. The online fetch happens only when a component id is given and the device
 * is connected, while the offline fetch always happens. Each source that yields items becomes a
 * section led by a header row, the sections are combined through Merge, and both sources' messages
 * go back on one notification.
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
	public class FetchRootCausesCommand : IFetchRootCausesCommand
    {
        private readonly IOfflineStore _offlineStore;
        private readonly IOnlineLookupService _onlineLookupService;

        public FetchRootCausesCommand(IOfflineStore offlineStore, IOnlineLookupService onlineLookupService)
        {
            _offlineStore = offlineStore;
            _onlineLookupService = onlineLookupService;
        }

        public async Task<ListLookupCommandResult<RootCauseItemViewModel>> ExecuteAsync(RootCauseLookupContext context)
        {
            // Separate notifications let each section be judged by its own source, so a failed
            // online call does not suppress offline items.
            var onlineResults = new Notification();
            var offlineResults = new Notification();
            var onlineItemViewModels = new List<RootCauseItemViewModel>();
            var networkState = await Mxp.App.NetworkUtilities().CanConnectAsync(context.Operation, true);

            // With no component id the online section is skipped even when connected.
            if (context.Criteria.ComponentId.HasValue && networkState == NetworkState.Connected)
            {
                // Skip and Take from the options page only this online lookup.
                var onlineRootCauseModels = await _onlineLookupService.ComponentRootCauseLookupAsync(context.Criteria.ComponentId.Value, context.Criteria.SearchPhrase, onlineResults, context.Operation, context.Options.Paging.Skip, context.Options.Paging.Take);

                // Header plus items are added together, and only for a valid, non-empty result.
                if (onlineResults.IsValid() && onlineRootCauseModels.Count > 0)
                {
                    onlineItemViewModels.Add(new RootCauseItemViewModel(AppResources.ComponentRelatedGroupHeader));
                    onlineItemViewModels.AddRange(onlineRootCauseModels.Select(x => new RootCauseItemViewModel(x)));
                }
            }

            // Not gated on the network, so offline users still get the global section.
            var offlineRootCauseModels = await _offlineStore.RootCauses.FetchLookupRootCausesAsync(context.Operation.Data.UserProfileConnectionId, offlineResults);
            var offlineItemViewModels = new List<RootCauseItemViewModel>();

            if (offlineResults.IsValid() && offlineRootCauseModels.Count > 0)
            {
                offlineItemViewModels.Add(new RootCauseItemViewModel(AppResources.GlobalGroupHeader));
                offlineItemViewModels.AddRange(offlineRootCauseModels.Select(x => new RootCauseItemViewModel(x)));
            }

            // The predicate matches only non-header rows with equal RootCause.ServerId; &&
            // short-circuiting keeps RootCause from being read on header rows. Example: online
            // ServerId 12 against offline ServerId 12 matches; header against anything does not.
            var results = onlineItemViewModels
                .Merge(offlineItemViewModels, (first, second) => ((first.LookupItemTemplateKey != ListLookupItemTemplateKey.RootCauseGroup) &&
                                                                   (second.LookupItemTemplateKey != ListLookupItemTemplateKey.RootCauseGroup))
                                                                   && first.RootCause.ServerId == second.RootCause.ServerId)
                .ToList();

            // Online messages first, then offline, both reach the caller.
            var notification = new Notification();
            notification.AddRange(onlineResults);
            notification.AddRange(offlineResults);

            return new ListLookupCommandResult<RootCauseItemViewModel>(results)
            {
                Notification = notification
            };
        }
    }
}
