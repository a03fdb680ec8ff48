/*
 * Bundles the inputs for one document download: classification, file and record ids, file name,
 * and optional offline store and connection ids.
 */
namespace VelnoVel.Mobile.WorkManager.Models {
    public class DownloadDocumentRequest {

        public DocumentClassification Classification { get; set; }

        public long FileId { get; set; }

        public string FileName { get; set; }

        public int? OfflineStoreId { get; set; }

        public long RecordId { get; set; }

        public int? UserProfileConnectionId { get; set; }

    }
}
