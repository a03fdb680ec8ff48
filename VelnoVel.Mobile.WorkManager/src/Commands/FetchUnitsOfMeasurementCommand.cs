/*
 * Fetches one page of units of measurement for a work order from the online lookup service, only
 * when the device can connect. Each model becomes an item view model, with no offline source and
 * no header rows.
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
	public class FetchUnitsOfMeasurementCommand : IFetchUnitsOfMeasurementCommand
    {
        private readonly IOnlineLookupService _onlineLookupService;

        public FetchUnitsOfMeasurementCommand(IOnlineLookupService onlineLookupService)
        {
            _onlineLookupService = onlineLookupService;
        }

        public async Task<ListLookupCommandResult<UnitOfMeasurementItemViewModel>> ExecuteAsync(UnitOfMeasurementLookupContext context)
        {
            var results = new Notification();
            var itemViewModels = new List<UnitOfMeasurementItemViewModel>();
            var networkState = await Mxp.App.NetworkUtilities().CanConnectAsync(context.Operation, true);

            // When not connected the lookup is skipped, and the empty list returns with an empty
            // notification, so the caller gets no rows and no error message.
            if (networkState == NetworkState.Connected)
            {
                // The work order, search phrase and the options' Skip/Take are passed through, so
                // the service does filtering and paging.
                var models = await _onlineLookupService.UnitOfMeasurementLookupAsync(context.Criteria.WorkOrderServerId, context.Criteria.SearchPhrase, results, context.Operation, context.Options.Paging.Skip, context.Options.Paging.Take);

                // There is no count check here; a valid empty page gives an empty list, and an
                // invalid result leaves the list empty with the messages in the notification.
                if (results.IsValid())
                {
                    itemViewModels.AddRange(models.Select(unitOfMeasurement => new UnitOfMeasurementItemViewModel(unitOfMeasurement)));
                }
            }

            return new ListLookupCommandResult<UnitOfMeasurementItemViewModel>(itemViewModels)
            {
                Notification = results
            };
        }
    }
}
