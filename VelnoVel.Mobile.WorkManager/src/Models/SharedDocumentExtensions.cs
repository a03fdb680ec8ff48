/*
 * Turns a stored SharedDocument into a DownloadDocumentRequest for its file.
 */
namespace VelnoVel.Mobile.WorkManager.Models
{
	public static class SharedDocumentExtensions
	{
		public static DownloadDocumentRequest AsDownloadDocument(this SharedDocument document)
		{
			// FileId and ServerStandardDocumentId are read with .Value, so a document missing
			// either throws InvalidOperationException.
			return new DownloadDocumentRequest
			{
				UserProfileConnectionId = document.UserProfileConnectionId,
				FileId = document.FileId.Value,
				RecordId = document.ServerStandardDocumentId.Value,
				Classification = DocumentClassification.DocumentLink,
				FileName = document.Name,
				OfflineStoreId = document.Id
			};
		}
	}
}
