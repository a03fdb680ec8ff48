/*
 * Defines the JSON shape of one change in a sync batch, written in the order type, id, version,
 * change, changedon, class, properties. The change kind is a single character, which SyncBatch
 * compares with the character value of a HttpSyncEntityChangeType.
 */
using VelnoVel.Core.Net.Http.Hypermedia;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace VelnoVel.Core.Net.Http.Formatting
{
    public class HttpSyncEntityBatchChangeContainer : IHttpWireContainer
    {
        #region Ctors and Dtors

        #endregion

        #region Properties
        /// <summary>
        /// DateTime is not nullable, so NullValueHandling has no effect here and changedon is
        /// always written. The same holds for the char change field.
        /// </summary>
        [JsonProperty("changedon", Order = 5, NullValueHandling = NullValueHandling.Ignore)]
        public DateTime ChangedOn { get; set; }

        [JsonProperty("change", Order = 4, NullValueHandling = NullValueHandling.Ignore)]
        public char ChangeType { get; set; }

        [JsonProperty("class", Order = 6, NullValueHandling = NullValueHandling.Ignore)]
        public string Class { get; set; }

        [JsonProperty("id", Order = 2, NullValueHandling = NullValueHandling.Ignore)]
        public long? Id { get; set; }

        [JsonProperty("properties", Order = 7, NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<string, dynamic> Properties { get; set; }

        [JsonProperty("type", Order = 1, NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }

        [JsonProperty("version", Order = 3, NullValueHandling = NullValueHandling.Ignore)]
        public int? Version { get; set; }
        #endregion

        #region Methods

        #endregion
    }
}
