/*
 * Builds the repair type lookup list from two sources: a component-specific page from the online
 * lookup service, and the user's offline repair types from the local store. Each source that
 * returns items becomes its own section headed by a group row, and the two sections are combined
 * with Merge. Messages from both fetches are returned together on the result.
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
	public class FetchRepairTypesCommand : IFetchRepairTypesCommand
    {
        private readonly IOfflineStore _offlineStore;
        private readonly IOnlineLookupService _onlineLookupService;

        public FetchRepairTypesCommand(IOfflineStore offlineStore, IOnlineLookupService onlineLookupService)
        {
            _offlineStore = offlineStore;
            _onlineLookupService = onlineLookupService;
        }

        public async Task<ListLookupCommandResult<RepairTypeItemViewModel>> ExecuteAsync(RepairTypeLookupContext context)
        {
            // Each source gets its own notification, so each section is kept or dropped on that
            // source's validity alone; an online failure does not empty the offline section.
            var onlineResults = new Notification();
            var offlineResults = new Notification();
            var onlineItemViewModels = new List<RepairTypeItemViewModel>();
            var networkState = await Mxp.App.NetworkUtilities().CanConnectAsync(context.Operation, true);

            // The online lookup needs both a component id and a connection; failing either, only
            // the offline section can appear.
            if (context.Criteria.ComponentId.HasValue && networkState == NetworkState.Connected)
            {
                // The context's paging (Skip/Take) is passed only to this online call; the offline
                // fetch below takes no paging.
                var onlineRepairTypeModels = await _onlineLookupService.ComponentRepairTypeLookupAsync(context.Criteria.ComponentId.Value, context.Criteria.SearchPhrase, onlineResults, context.Operation, context.Options.Paging.Skip, context.Options.Paging.Take);

                // The header row is added only when items follow, so an empty or failed lookup
                // leaves no heading without rows.
                if (onlineResults.IsValid() && onlineRepairTypeModels.Count > 0)
                {
                    onlineItemViewModels.Add(new RepairTypeItemViewModel(AppResources.ComponentRelatedGroupHeader));
                    onlineItemViewModels.AddRange(onlineRepairTypeModels.Select(x => new RepairTypeItemViewModel(x)));
                }
            }

            // This runs whether or not the device is connected, for the user's profile connection.
            var offlineRepairTypeModels = await _offlineStore.RepairTypes.FetchLookupRepairTypesAsync(context.Operation.Data.UserProfileConnectionId, offlineResults);
            var offlineItemViewModels = new List<RepairTypeItemViewModel>();

            if (offlineResults.IsValid() && offlineRepairTypeModels.Count > 0)
            {
                offlineItemViewModels.Add(new RepairTypeItemViewModel(AppResources.GlobalGroupHeader));
                offlineItemViewModels.AddRange(offlineRepairTypeModels.Select(x => new RepairTypeItemViewModel(x)));
            }

            // Two rows count as matching only when neither is a group header and their repair
            // types share a ServerId; the && short-circuits, so RepairType is never read on a
            // header row. Example: online ServerId 7 and offline ServerId 7 match, while the two
            // header rows never match.
            var results = onlineItemViewModels
                .Merge(offlineItemViewModels, (first, second) => ((first.LookupItemTemplateKey != ListLookupItemTemplateKey.RepairTypeGroup) &&
                                                                   (second.LookupItemTemplateKey != ListLookupItemTemplateKey.RepairTypeGroup))
                                                                   && first.RepairType.ServerId == second.RepairType.ServerId)
                .ToList();

            // Online messages are added first, then offline ones.
            var notification = new Notification();
            notification.AddRange(onlineResults);
            notification.AddRange(offlineResults);

            return new ListLookupCommandResult<RepairTypeItemViewModel>(results)
            {
                Notification = notification
            };
        }
    }
}
