/*
 * Carries the assets found by an online asset lookup, keeping the list reference it was given.
 */
namespace VelnoVel.Mobile.WorkManager.Commands
{
    using System.Collections.Generic;
    using Models;

    public class AssetLookupOnlineCommandResult : ApplicationCommandResult
    {
        public AssetLookupOnlineCommandResult(List<Asset> assets)
        {
            Assets = assets;
        }

        public List<Asset> Assets { get; }
    }
}
