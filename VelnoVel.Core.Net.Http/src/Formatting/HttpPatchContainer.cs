/*
 * Holds an ordered list of patch operations plus an optional version. The constructor creates an
 * empty list so the extension methods can append to it at once.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace VelnoVel.Core.Net.Http.Formatting
{
    public class HttpPatchContainer : IHttpWireContainer
    {
        #region Ctors and Dtors

        public HttpPatchContainer()
        {
            Operations = new List<HttpPatchOperation>();
        }

        #endregion

        #region Properties
        [JsonProperty("operations")]
        public List<HttpPatchOperation> Operations { get; set; }

        public int? Version { get; set; }
        #endregion

        #region Methods

        #endregion
    }
}
