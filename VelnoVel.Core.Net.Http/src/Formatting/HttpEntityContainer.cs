/*
 * Defines the JSON shape of a single entity for Newtonsoft.Json. Each property carries its JSON
 * name and an Order, so output runs class, id, version, properties, self, links, actions, whatever
 * the declaration order. Null members are left out.
 */
using Newtonsoft.Json;
using VelnoVel.Core.Net.Http.Hypermedia;
using System.Collections.Generic;

namespace VelnoVel.Core.Net.Http.Formatting
{
    public class HttpEntityContainer : IHttpWireContainer
    {
        #region Ctors and Dtors

        #endregion

        #region Properties

        [JsonProperty("actions", Order = 7, NullValueHandling = NullValueHandling.Ignore)]
        public List<HypermediaAction> Actions { get; set; }

        [JsonProperty("class", Order = 1, NullValueHandling = NullValueHandling.Ignore)]
        public string Class { get; set; }

        /// <summary>
        /// Nullable, so an entity without an id omits the key instead of writing 0.
        /// </summary>
        [JsonProperty("id", Order = 2, NullValueHandling = NullValueHandling.Ignore)]
        public long? Id { get; set; }

        [JsonProperty("links", Order = 6, NullValueHandling = NullValueHandling.Ignore)]
        public List<HypermediaLink> Links { get; set; }

        /// <summary>
        /// Values are typed dynamic, so each entry is written using whatever runtime type it holds.
        /// </summary>
        [JsonProperty("properties", Order = 4, NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<string, dynamic> Properties { get; set; }

        [JsonProperty("self", Order = 5, NullValueHandling = NullValueHandling.Ignore)]
        public HypermediaLink Self { get; set; }

        [JsonProperty("version", Order = 3, NullValueHandling = NullValueHandling.Ignore)]
        public int? Version { get; set; }
        #endregion

        #region Methods

        #endregion
    }
}
