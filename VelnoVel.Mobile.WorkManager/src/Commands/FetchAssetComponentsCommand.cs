/*
 * Turns an online asset component search into a list of item view models for a lookup screen. The
 * injected lookup service runs the query, and a fresh notification collects its errors and goes
 * back with the list, so the caller gets items and failures in one result. Nothing is kept between
 * calls apart from the service.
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
    public class FetchAssetComponentsCommand : IFetchAssetComponentsCommand
    {
        private readonly IOnlineLookupService _onlineLookupService;

        public FetchAssetComponentsCommand(IOnlineLookupService onlineLookupService)
        {
            _onlineLookupService = onlineLookupService;
        }

        /// <summary>
        /// Looks up asset components online for one asset, paged by the context's skip and take;
        /// offline it returns an empty list with no errors.
        /// </summary>
        public async Task<ListLookupCommandResult<AssetComponentItemViewModel>> ExecuteAsync(
            AssetComponentLookupContext context)
        {
            var results = new Notification();
            var itemViewModels = new List<AssetComponentItemViewModel>();
            
            // Any state other than Connected skips the lookup, so no service call is made and the
            // list stays empty.
            if (await Mxp.App.NetworkUtilities().CanConnectAsync(
                        context.Operation,
                        showNetworkStateMessages: true) == NetworkState.Connected)
            {
                // The asset's server id and the search phrase filter the query, while Skip and
                // Take page it; for example, Skip 20 with Take 10 asks for the third page of ten.
                var onlineResults = await _onlineLookupService.AssetComponentLookupAsync(
                                             context.Criteria.AssetServerId,
                                             context.Criteria.SearchPhrase,
                                             results,
                                             context.Operation,
                                             skipCount: context.Options.Paging.Skip,
                                             takeCount: context.Options.Paging.Take).ConfigureAwait(continueOnCapturedContext: false);
                // On a failed lookup the list stays empty and the errors travel in the
                // notification.
                if (results.IsValid())
                {
                    // Each service result becomes one view model, kept in the order the service
                    // returned them.
                    itemViewModels.AddRange(onlineResults.Select(assetComponent =>
                        new AssetComponentItemViewModel(assetComponent)));
                }
            }
            
            // The notification passed to the service is attached here, so its errors reach the
            // caller even when the list is empty.
            return new ListLookupCommandResult<AssetComponentItemViewModel>(itemViewModels) { Notification = results };
        }
    }
}
