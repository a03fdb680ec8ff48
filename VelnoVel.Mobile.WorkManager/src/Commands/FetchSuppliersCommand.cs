/*
 * Fetches one page of suppliers for a work order from the online lookup service when the device
 * can connect. Each supplier model is wrapped in an item view model; there is no offline source
 * and no header row.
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
	public class FetchSuppliersCommand : IFetchSuppliersCommand
    {
        private readonly IOnlineLookupService _onlineLookupService;

        public FetchSuppliersCommand(IOnlineLookupService onlineLookupService)
        {
            _onlineLookupService = onlineLookupService;
        }

        public async Task<ListLookupCommandResult<SupplierItemViewModel>> ExecuteAsync(SupplierLookupContext context)
        {
            var results = new Notification();
            var itemViewModels = new List<SupplierItemViewModel>();
            var networkState = await Mxp.App.NetworkUtilities().CanConnectAsync(context.Operation, true);

            // Not connected: returns at once with an empty list and an empty notification, so the
            // caller sees no rows and no error.
            if (networkState != NetworkState.Connected)
            {
                return new ListLookupCommandResult<SupplierItemViewModel>(itemViewModels)
                {
                    Notification = results
                };
            }

            // Criteria supply the work order and search phrase; Skip and Take come from the
            // options' paging.
            var models = await _onlineLookupService.SupplierLookupAsync(context.Criteria.WorkOrderServerId, context.Criteria.SearchPhrase, results, context.Operation, context.Options.Paging.Skip, context.Options.Paging.Take);

            // Items are kept only when the notification is valid; otherwise the list stays empty
            // and the caller reads the reason from the returned notification.
            if (results.IsValid())
            {
                itemViewModels.AddRange(models.Select(supplier => new SupplierItemViewModel(supplier)));
            }

            return new ListLookupCommandResult<SupplierItemViewModel>(itemViewModels)
            {
                Notification = results
            };
        }
    }
}
