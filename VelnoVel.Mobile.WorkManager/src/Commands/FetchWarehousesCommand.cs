/*
 * Runs an online warehouse lookup for a work order and turns each returned warehouse into a list
 * item view model. When the device does not report Connected, the lookup is skipped and the result
 * holds an empty list. The Notification passed to the lookup service is attached to every result,
 * so callers can tell an empty search from a failed one.
 */
namespace VelnoVel.Mobile.WorkManager.Commands
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Common;
    using Core;
    using Lookups;
    using VelnoVel.Core;
    using Services;
    using ViewModels;

    public class FetchWarehousesCommand :
        IFetchWarehousesCommand
    {
        private readonly IOnlineLookupService _onlineLookupService;

        public FetchWarehousesCommand(IOnlineLookupService onlineLookupService)
        {
            _onlineLookupService = onlineLookupService;
        }

        public async Task<ListLookupCommandResult<WarehousesItemViewModel>> ExecuteAsync(
            WarehouseLookupContext context)
        {
            var results = new Notification();
            var itemViewModels = new List<WarehousesItemViewModel>();

            if (await Mxp.App.NetworkUtilities().CanConnectAsync(context.Operation, true) ==
                NetworkState.Connected)
            {
                var warehouses = await _onlineLookupService.WarehouseLookupAsync(
                    context.Criteria.WorkOrderServerId,
                    context.Criteria.SearchPhrase,
                    results,
                    context.Operation,
                    context.Options.Paging.Skip,
                    context.Options.Paging.Take);

                // Warehouses are mapped only when the service recorded no errors in results;
                // otherwise the item list stays empty while the errors travel back in the
                // Notification.
                if (results.IsValid())
                {
                    itemViewModels.AddRange(
                        warehouses.Select(warehouse => new WarehousesItemViewModel(warehouse)));
                }
            }

            return new ListLookupCommandResult<WarehousesItemViewModel>(itemViewModels)
            {
                Notification = results
            };
        }
    }
}
