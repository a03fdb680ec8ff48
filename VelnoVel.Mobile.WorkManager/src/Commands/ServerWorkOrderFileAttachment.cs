/*
 * Holds a work order file attachment as an HTTP entity and converts it into a local
 * WorkOrderDocument for the given user connection.
 */
using System;
using VelnoVel.Core.Net.Http.Formatting;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    public class ServerWorkOrderFileAttachment : IHttpEntity
    {
        public Int32 ContentVersion { get; set; }
        public String FileName { get; set; }
        public Int64 FileSize { get; set; }
        public String FileType { get; set; }
        public Int64 Id { get; set; }
        public Int64 RecordId { get; set; }
        public Int32 Version { get; set; }

        public WorkOrderDocument AsWorkOrderDocument(Int32 userConnectionId)
        {
            // Every document made here is classed as an Attachment with no mandatory shared
            // document and a waiver result of NotChosen; RecordId becomes ServerWorkOrderId,
            // linking the document to its work order.
            return new WorkOrderDocument()
            {
                UserProfileConnectionId = userConnectionId,
                Classification = DocumentClassification.Attachment,
                ServerId = this.Id,
                Version = this.Version,
                Name = this.FileName,
                Size = this.FileSize,
                ContentVersion = this.ContentVersion,
                ServerWorkOrderId = this.RecordId,
                MandatorySharedDocumentId = null,
                WaiverResult = DocumentWaiverOption.NotChosen
            };
        }
    }
}
