/*
 * Declares file storage per user profile connection. Files live in a FileLocation area and are
 * named by a long file id, while temporary photos and media use a file name instead. Saves return
 * a SaveFileResult and deletes return a Notification. Reads return a DocumentContent and also take
 * a passed-in Notification.
 */
using System.IO;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Platform;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    /// <summary>
    /// Each member carries an EntityValue string attribute alongside its name.
    /// </summary>
    public enum FileLocation
    {
        [EntityValue("WorkOrderDocumentsOnline")]
        WorkOrderDocumentsOnline,

        [EntityValue("WorkOrderDocumentsOffline")]
        WorkOrderDocumentsOffline,

        [EntityValue("WorkOrderDocumentLinks")]
        WorkOrderDocumentLinks,

        [EntityValue("TemplateDocuments")]
        TemplateDocuments,

        [EntityValue("ProfilesRepositoryMock")]
        Profiles,

        [EntityValue("Temp")]
        Temp
    }

    public interface IFileRepository
    {
        Task<IFile> CreateTemporaryFileAsync();

        Task<Notification> DeleteFileAsync(int userProfileConnectionId, FileLocation location, long fileId);

        Task<Notification> DeleteTempPhotoAsync(int userProfileConnectionId, FileLocation location, string fullFileName);
        Task<Notification> DeleteAllFilesInTempFolderAsync(int userProfileConnectionId);

        Task<bool> ExistsAsync(int userProfileConnectionId, FileLocation location, long fileId);
        /// <summary>
        /// Checks a raw file path, with no connection id or location.
        /// </summary>
        Task<bool> ExistsAsync(string filePath); 

        Task<DocumentContent> OpenFileAsync(int userProfileConnectionId, FileLocation location, long fileId, Notification results);
        Task<DocumentContent> OpenTempPhotoFileAsync(int userProfileConnectionId, FileLocation location, string filename, Notification results);

        Task<SaveFileResult> SaveFileAsync(int userProfileConnectionId, FileLocation location, long fileId, Stream content);
        /// <summary>
        /// Saves by file name rather than by file id, like the temporary photo calls.
        /// </summary>
        Task<SaveFileResult> SaveFileTempMediaAsync(int userProfileConnectionId, FileLocation location, string filename, Stream content);
    }
}
