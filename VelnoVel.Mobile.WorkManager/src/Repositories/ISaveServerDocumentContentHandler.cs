using VelnoVel.Core;
using System.IO;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    /// <summary>
    /// Writes server document content to the device only.
    /// </summary>
    public interface ISaveServerDocumentContentHandler
    {
        /// <summary>
        /// This method saves the provided work order or template content onto local storage.
        /// It does not interact with the server.
        /// 
        /// Note that when this is called by Sync (and perhaps not always), it is the same method as is used to change
        /// the filename (via casting 'as and is' in SyncDocumentDownloadsRepository), 
        /// so the stream may actually be blank or massively corrupt.
        /// </summary>
        /// <param name="id">A work order or template id</param>
        /// <param name="content">The work order doc or Template doc stream. This may be blank!</param>
        /// <returns>A notification with failure or success</returns>
        Task<Notification> SaveDocumentContentFromServerAsync(int userProfileConnectionId, int id, Stream content);
    }
}
