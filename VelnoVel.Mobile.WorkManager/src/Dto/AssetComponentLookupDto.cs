/*
 * Carries one asset component row from a lookup and turns it into the app's AssetComponent model,
 * copying the code, the description and both paths.
 */
using System.Dynamic;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Dto
{
    public class AssetComponentLookupDto
    {
        public long? AssetId { get; set; }

        public string AssetPath { get; set; }

        public string Code { get; set; }

        public string ComponentPath { get; set; }

        public string Description { get; set; }

        public long? Id { get; set; }

        /// <summary>
        /// Builds a new AssetComponent. Id.Value throws InvalidOperationException when Id is null,
        /// so call this only on rows that carry a server id.
        /// </summary>
        public AssetComponent AsAssetComponent()
        {
            return new AssetComponent
            {
                ServerId = Id.Value,
                Code = Code,
                Description = Description,
                AssetPath = AssetPath,
                ComponentPath = ComponentPath
            };
        }
    }
}
