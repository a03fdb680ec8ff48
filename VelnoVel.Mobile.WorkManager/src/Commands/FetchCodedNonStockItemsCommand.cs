/*
 * Searches coded non-stock items online for a work order and warehouse, turning each match into a
 * view model for a paged lookup list, with no offline source to fall back on.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Common;
using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.Services;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Fetch coded non stock items
    /// </summary>
    public class FetchCodedNonStockItemsCommand : IFetchCodedNonStockItemsCommand
    {
        private readonly IOnlineLookupService _onlineLookupService;

        public FetchCodedNonStockItemsCommand(IOnlineLookupService onlineLookupService)
        {
            _onlineLookupService = onlineLookupService;
        }

        public async Task<ListLookupCommandResult<CodedNonStockItemItemViewModel>> ExecuteAsync(CodedNonStockItemLookupContext context)
        {
            var results = new Notification();
            var itemViewModels = new List<CodedNonStockItemItemViewModel>();
            // Without a connection the result is an empty list with no errors, so the Notification
            // alone does not tell being offline apart from finding no matches.
            if (await Mxp.App.NetworkUtilities().CanConnectAsync(context.Operation, showNetworkStateMessages: true) != NetworkState.Connected)
            {
                return new ListLookupCommandResult<CodedNonStockItemItemViewModel>(itemViewModels) { Notification = results };
            }

            // The search phrase and the Skip and Take paging values pass straight to the service;
            // nothing is filtered or paged here.
            var onlineResults = await _onlineLookupService.CodedNonStockItemLookupAsync(
                context.Criteria.WorkOrderServerId,
                context.Criteria.WarehouseId,
                context.Criteria.SearchPhrase,
                results,
                context.Operation,
                context.Options.Paging.Skip, context.Options.Paging.Take);
            // If the service recorded errors, the list stays empty and the errors go back in the
            // Notification.
            if (results.IsValid())
            {
                itemViewModels.AddRange(
                    onlineResults.Select(codedNonStockItem => new CodedNonStockItemItemViewModel(codedNonStockItem)));
            }

            return new ListLookupCommandResult<CodedNonStockItemItemViewModel>(itemViewModels) { Notification = results };
        }
    }
}
