/*
 * Fetches one page of stock items for a work order and warehouse from the online lookup service,
 * only when the device can connect. Each returned model is wrapped in an item view model, with no
 * header rows and no offline fallback.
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
	public class FetchStockItemsCommand : IFetchStockItemsCommand
    {
        private readonly IOnlineLookupService _onlineLookupService;

        public FetchStockItemsCommand(IOnlineLookupService onlineLookupService)
        {
            _onlineLookupService = onlineLookupService;
        }

        public async Task<ListLookupCommandResult<StockItemItemViewModel>> ExecuteAsync(StockItemLookupContext context)
        {
            var results = new Notification();
            var itemViewModels = new List<StockItemItemViewModel>();
            var networkState = await Mxp.App.NetworkUtilities().CanConnectAsync(context.Operation, true);

            // When not connected, no lookup runs and the result is an empty list with an empty
            // notification, so the caller gets no rows and no error message.
            if (networkState == NetworkState.Connected)
            {
                // The search phrase and the options' Skip/Take are passed straight through, so
                // paging is done by the service.
                var models = await _onlineLookupService.StockItemLookupAsync(context.Criteria.WorkOrderServerId, context.Criteria.WarehouseId, context.Criteria.SearchPhrase, results, context.Operation, context.Options.Paging.Skip, context.Options.Paging.Take);

                // There is no count check here: a valid but empty page just yields an empty list.
                if (results.IsValid())
                {
                    itemViewModels.AddRange(models.Select(warehouse => new StockItemItemViewModel(warehouse)));
                }
            }

            return new ListLookupCommandResult<StockItemItemViewModel>(itemViewModels)
            {
                Notification = results
            };
        }
    }
}
