/*
 * Holds one work-order downtime record in the JSON form used over HTTP and turns it into the local
 * WorkOrderDowntime model. The from, to and duration values are written even when null, while the
 * text fields and ids are dropped from serialized JSON when null. AsWorkOrderDowntime copies every
 * field across, renames the time-loss reason fields and tags the result with the caller's
 * connection id.
 */
using System;

using Newtonsoft.Json;

using VelnoVel.Core.Net.Http.Formatting;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    public class ServerWorkOrderDowntime : IHttpEntity
    {
        #region Properties

        [JsonProperty("from")]
        public DateTime? DownFrom { get; set; }

        [JsonProperty("timeLossCode", NullValueHandling = NullValueHandling.Ignore)]
        public string DowntimeLossCode { get; set; }

        [JsonProperty("timeLossRsnDescr", NullValueHandling = NullValueHandling.Ignore)]
        public string DowntimeLossDescription { get; set; }

        /// <summary>
        /// This property is not nullable, so a payload without timeLossRsnId leaves 0 here.
        /// </summary>
        [JsonProperty("timeLossRsnId")]
        public long DowntimeLossId { get; set; }

        [JsonProperty("to")]
        public DateTime? DownTo { get; set; }

        [JsonProperty("duration")]
        public int? Duration { get; set; }

        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public long? Id { get; set; }

        [JsonProperty("notes", NullValueHandling = NullValueHandling.Ignore)]
        public string Notes { get; set; }

        [JsonProperty("parentWoId", NullValueHandling = NullValueHandling.Ignore)]
        public long? ParentWorkOrderId { get; set; }

        [JsonProperty("version")]
        public int Version { get; set; }
        #endregion Properties

        /// <summary>
        /// Both ParentWorkOrderId and Id must be present. If either is null, its !.Value access
        /// throws InvalidOperationException before any object is returned.
        /// </summary>
        public WorkOrderDowntime AsWorkOrderDowntime(int userProfileConnectionId)
            => new WorkOrderDowntime
               {
                   UserProfileConnectionId = userProfileConnectionId,
                   ParentServerId = ParentWorkOrderId!.Value,
                   ServerId = Id!.Value,
                   TimeLossReasonCode = DowntimeLossCode,
                   TimeLossReasonDescription = DowntimeLossDescription,
                   TimeLossReasonServerId = DowntimeLossId,
                   DownFrom = DownFrom,
                   DownTo = DownTo,
                   Duration = Duration,
                   Notes = Notes,
                   Version = Version
               };
    }
}
