/*
 * Holds mobile UI profile data. It defines a plain profile with lists of UI elements and options,
 * an entity container that adds both lists to the HttpEntityContainer fields, and the two entity
 * types, each an Id with a nullable number.
 */
using Newtonsoft.Json;
using VelnoVel.Core.Net.Http.Formatting;
using System.Collections.Generic;

namespace VelnoVel.CoreXp.Http.Shared.Formatting
{
    public class MobileProfile : IMobileProfile
    {
        #region Implementation of IMobileProfile
        public List<MobileUIElement> MobileUIElements { get; set; }
        public List<MobileUIOption> MobileUIOptions { get; set; }
        #endregion
    }

    public class MobileProfileHttpContainer : HttpEntityContainer
    {
        #region Properties
        /// <summary>
        /// Orders 0 and 1 place these lists before the base container's id, version and later
        /// fields. Null lists are omitted.
        /// </summary>
        [JsonProperty("MobileUIElements", Order = 0, NullValueHandling = NullValueHandling.Ignore)]
        public List<MobileUIElement> MobileUIElements { get; set; }
        [JsonProperty("MobileUIOptions", Order = 1, NullValueHandling = NullValueHandling.Ignore)]
        public List<MobileUIOption> MobileUIOptions { get; set; }
        #endregion
    }

    public class MobileUIOption : IHttpEntity
    {

        #region Properties
        [JsonProperty("Id")]
        public string Id { get; set; }
        /// <summary>
        /// No NullValueHandling is set on these members, unlike the container's lists.
        /// </summary>
        [JsonProperty("Value")]
        public int? Value { get; set; }
        #endregion
    }

    public class MobileUIElement : IHttpEntity
    {
        #region Properties
        [JsonProperty("Id")]
        public string Id { get; set; }
        [JsonProperty("Sequence")]
        public int? Sequence { get; set; }
        #endregion
    }
}
