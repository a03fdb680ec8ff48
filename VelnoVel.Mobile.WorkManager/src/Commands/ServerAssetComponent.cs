/*
 * Describes an asset component in the JSON form used over HTTP and converts a received one into
 * the app's local AssetComponent model. The id and the text fields are left out of serialized JSON
 * when null, while Version is always written. AsAssetComponent stamps the result with the caller's
 * connection id.
 */
using Newtonsoft.Json;
using VelnoVel.Core.Net.Http.Formatting;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    public class ServerAssetComponent : IHttpEntity, IHttpWireContainer
    {
        [JsonProperty("assetPath", NullValueHandling = NullValueHandling.Ignore)]
        public string AssetPath { get; set; }

        [JsonProperty("compCode", NullValueHandling = NullValueHandling.Ignore)]
        public string Code { get; set; }

        [JsonProperty("compPath", NullValueHandling = NullValueHandling.Ignore)]
        public string ComponentPath { get; set; }

        [JsonProperty("compDescr", NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; set; }

        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public long? Id { get; set; }

        [JsonProperty("version")]
        public int Version { get; set; }

        #region Methods

        /// <summary>
        /// Requires Id to be set, because Id!.Value throws InvalidOperationException when the
        /// server sent no id. Version is not carried into the local object.
        /// </summary>
        public AssetComponent AsAssetComponent(int userProfileConnectionId)
            => new AssetComponent
               {
                   UserProfileConnectionId = userProfileConnectionId,
                   ServerId = Id!.Value,
                   Code = Code,
                   Description = Description,
                   AssetPath = AssetPath,
                   ComponentPath = ComponentPath
               };

        #endregion Methods
    }
}
