/*
 * Carries a standard document attached to a work order, in its HTTP JSON form, and maps it onto
 * one of two local models. AsSharedDocument produces a SharedDocument that keeps the template,
 * mandatory and waiver settings. AsWorkOrderDocument produces a WorkOrderDocument link, tied to
 * the work order through RecordId and given a fresh waiver state. Both methods stamp the caller's
 * connection id and copy the same code, description, file, URL and version values.
 */
using System;

using Newtonsoft.Json;

using VelnoVel.Core.Net.Http.Formatting;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    public class ServerWorkOrderStandardDocument : IHttpEntity
    {
        /// <summary>
        /// Code, Description, Id and Mandatory carry no JsonProperty attribute, so the serializer
        /// maps them by their property names.
        /// </summary>
        public string Code { get; set; }
        [JsonProperty("contentVersion")]
        public int ContentVersion { get; set; }

        public string Description { get; set; }

        [JsonProperty("docId")]
        public long DocumentId { get; set; }
        
        [JsonProperty("fileId", NullValueHandling = NullValueHandling.Ignore)]
        public long? FileId { get; set; }

        [JsonProperty("fileName", NullValueHandling = NullValueHandling.Ignore)]
        public string FileName { get; set; }

        [JsonProperty("fileSize", NullValueHandling = NullValueHandling.Ignore)]
        public long? FileSize { get; set; }

        public long Id { get; set; }

        /// <summary>
        /// This stays null when the payload omits it, and AsSharedDocument then falls back to the
        /// enum's default value through GetValueOrDefault.
        /// </summary>
        public ExpressFeedbackDocumentMandatoryOption? Mandatory { get; set; }

        [JsonProperty("parentId")]
        public long RecordId { get; set; }

        [JsonProperty("templateOpt")]
        public TemplateOption TemplateOption { get; set; }

        [JsonProperty("version")]
        public int Version { get; set; }

        [JsonProperty("waiverDescr")]
        public string WaiverDescription { get; set; }

        [JsonProperty("url", NullValueHandling = NullValueHandling.Ignore)]
        public string WebAddress { get; set; }

        public SharedDocument AsSharedDocument(int userProfileConnectionId)
            => new SharedDocument
               {
                   ServerId = Id,
                   Version = Version,
                   ServerStandardDocumentId = DocumentId,
                   Code = Code,
                   ContentVersion = ContentVersion,
                   Description = Description,
                   FileId = FileId,
                   Name = FileName,
                   Size = FileSize,
                   TemplateOption = TemplateOption,
                   UserProfileConnectionId = userProfileConnectionId,
                   Url = WebAddress,
                   Mandatory = Mandatory.GetValueOrDefault(),
                   WaiverDescription = WaiverDescription
               };

        /// <summary>
        /// The file id lands in StandardDocumentRecordFileId, the parent id in ServerWorkOrderId,
        /// and the classification is fixed to DocumentLink. MandatorySharedDocumentId starts as
        /// null and WaiverResult starts at NotChosen, whatever the server sent.
        /// </summary>
        public WorkOrderDocument AsWorkOrderDocument(int userProfileConnectionId)
            => new WorkOrderDocument
               {
                   ServerId = Id,
                   StandardDocumentRecordFileId = FileId,
                   Version = Version,
                   UserProfileConnectionId = userProfileConnectionId,
                   ServerStandardDocumentId = DocumentId,
                   Classification = DocumentClassification.DocumentLink,
                   Name = FileName,
                   Size = FileSize,
                   Code = Code,
                   Description = Description,
                   Url = WebAddress,
                   ContentVersion = ContentVersion,
                   ServerWorkOrderId = RecordId,
                   MandatorySharedDocumentId = null,
                   WaiverResult = DocumentWaiverOption.NotChosen
               };
    }
}
