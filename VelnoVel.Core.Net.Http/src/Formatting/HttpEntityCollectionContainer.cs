using System.Collections.Generic;
using Newtonsoft.Json;
using VelnoVel.Core.Net.Http.Hypermedia;

namespace VelnoVel.Core.Net.Http.Formatting
{
    /// <summary>
    /// Represent a HTTP collection container used to streamline wire protocol transmissions of entity collections.
    /// </summary>
    public class HttpEntityCollectionContainer : IHttpWireContainer
    {
        /// <summary>
        /// Gets the set of hypermedia actions associated with the current entity collection.
        /// </summary>
        [JsonProperty("actions", NullValueHandling = NullValueHandling.Ignore, Order = 4)]
        public List<HypermediaAction> Actions { get; set; }

        /// <summary>
        /// Gets the set of entity containers represented by the current collection.
        /// </summary>
        [JsonProperty("items", NullValueHandling = NullValueHandling.Ignore, Order = 1)]
        public List<HttpEntityContainer> Items { get; set; }

        /// <summary>
        /// Gets the set of hypermedia links associated with the current entity collection.
        /// </summary>
        [JsonProperty("links", NullValueHandling = NullValueHandling.Ignore, Order = 3)]
        public List<HypermediaLink> Links { get; set; }

        /// <summary>
        /// Gets the URI of the specified entity collection.
        /// </summary>
        [JsonProperty("self", NullValueHandling = NullValueHandling.Ignore, Order = 2)]
        public HypermediaLink Self { get; set; }
    }
}
