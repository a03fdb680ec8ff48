/*
 * Defines the JSON shape of a whole sync batch: a count, the list of changes, a self link, links
 * and actions, in that JSON order. SyncBatch wraps it and reads its changes, size and actions.
 */
using Newtonsoft.Json;
using VelnoVel.Core.Net.Http.Hypermedia;
using System.Collections.Generic;

namespace VelnoVel.Core.Net.Http.Formatting
{
    public class HttpSyncEntityBatchContainer : IHttpWireContainer
    {
        #region Ctors and Dtors

        #endregion

        #region Properties

        [JsonProperty("actions", Order = 5, NullValueHandling = NullValueHandling.Ignore)]
        public List<HypermediaAction> Actions { get; set; }

        /// <summary>
        /// An int, so count is always written, even when it is 0. It is stored separately from the
        /// number of entries in changes.
        /// </summary>
        [JsonProperty("count", Order = 1, NullValueHandling = NullValueHandling.Ignore)]
        public int BatchSize { get; set; }

        [JsonProperty("changes", Order = 2, NullValueHandling = NullValueHandling.Ignore)]
        public List<HttpSyncEntityBatchChangeContainer> Changes { get; set; }

        [JsonProperty("links", Order = 4, NullValueHandling = NullValueHandling.Ignore)]
        public List<HypermediaLink> Links { get; set; }

        [JsonProperty("self", Order = 3, NullValueHandling = NullValueHandling.Ignore)]
        public HypermediaLink Self { get; set; }
        #endregion

        #region Methods

        #endregion
    }
}
