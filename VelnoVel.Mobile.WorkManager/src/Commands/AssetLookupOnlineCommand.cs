/*
 * Looks up assets on the server by a search phrase, using either the barcode-only lookup or the
 * fuzzy lookup, once a connectivity check has passed. Errors from the lookup service collect in
 * one Notification, which becomes the result's notification. Assets that come back are flagged as
 * fetched online before they are wrapped in the result. When the check fails, no lookup runs, and
 * an empty list is returned with the untouched notification.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Common;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Services;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    public class AssetLookupOnlineCommand : IAssetLookupOnlineCommand
    {
        private readonly IOnlineLookupService _onlineLookupService;

        public AssetLookupOnlineCommand(IOnlineLookupService onlineLookupService)
        {
            _onlineLookupService = onlineLookupService;
        }

        #region IApplicationCommand Implementation

        public async Task<AssetLookupOnlineCommandResult> ExecuteAsync(AssetLookupOnlineCommandContext context)
        {
            Notification results = new Notification();
            List<Asset> assets = new List<Asset>();
            Mxp.Logger.Debug($"AssetLookupOnlineCommand: Searching online for assets for phrase '{context.Criteria.SearchPhrase}' - START");
            // Any state other than Connected, whether no connectivity or an unreachable server,
            // skips both lookups. CanConnectAsync shows its own toast by default, so nothing is
            // added to results here.
            if (await Mxp.App.NetworkUtilities().CanConnectAsync(context.Operation) == NetworkState.Connected)
            {
                if (context.Criteria.MatchBarcodeOnly)
                {
                    // Skip and Take pass the caller's paging window straight through. For example,
                    // Skip 20 and Take 10 ask for the third page of ten.
                    assets = await _onlineLookupService.AssetBarcodeLookupAsync(context.Criteria.SearchPhrase, results, context.Operation, context.Options.Paging.Skip, context.Options.Paging.Take);
                }
                else
                {
                    assets = await _onlineLookupService.AssetFuzzyLookupAsync(context.Criteria.SearchPhrase, results, context.Operation, context.Options.Paging.Skip, context.Options.Paging.Take);
                }
            }

            // Runs on the empty list as well, so the not-connected path needs no special case.
            // Every asset the service returned is marked FetchedOnline.
            ApplyState(assets);
            Mxp.Logger.Debug($"AssetLookupOnlineCommand: Searching online for assets for phrase '{context.Criteria.SearchPhrase}' - DONE");
            AssetLookupOnlineCommandResult result = new AssetLookupOnlineCommandResult(assets) { Notification = results };
            return result;
        }

        #endregion

        private void ApplyState(List<Asset> assets)
        {
            foreach (Asset asset in assets)
            {
                asset.FetchedOnline = true;
            }
        }
    }

}
