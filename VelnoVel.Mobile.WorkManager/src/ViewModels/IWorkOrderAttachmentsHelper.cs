/*
 * Declares photo and document attachment operations, each scoped by a user profile connection id.
 * TakePhotoAsync returns a Plugin.Media MediaFile, the same type SavePhotoAsync accepts as its
 * photo. The temporary-file methods take a caller-supplied tempFileId and Notification.
 */
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface IWorkOrderAttachmentsHelper
    {
        Task AttachDocumentAsync(int userProfileConnectionId);

        Task AttachPhotoAsync(int userProfileConnectionId);

        Task<TemporaryFileInfo> PickTemporaryPhotoAsync(int userProfileConnectionId, int tempFileId, Notification results);

        /// <summary>
        /// The default of true is compiled into each call site, so changing it only affects callers
        /// once they are rebuilt.
        /// </summary>
        Task<MediaFile> TakePhotoAsync(int userProfileConnectionId, Notification results, bool attachToWorkOrder = true);

        Task<TemporaryFileInfo> SavePhotoAsync(int userProfileConnectionId, string filename, int tempFileId, MediaFile photo, Notification results);
    }
}
