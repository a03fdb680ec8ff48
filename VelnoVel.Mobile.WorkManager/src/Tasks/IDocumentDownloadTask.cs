using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;

namespace VelnoVel.Mobile.WorkManager.Tasks
{
    /// <summary>
    /// Defines a document download task that supports cancellable async downloads of attachements.
    /// </summary>
    public interface IDocumentDownloadTask
    {
        /// <summary>
        /// The request this task downloads, which stays fixed for the task's lifetime.
        /// </summary>
        DownloadDocumentRequest DownloadDocumentRequest { get; }

        /// <summary>
        /// Gets the progress of the current download.
        /// </summary>
        DocumentDownloadTaskProgress Progress { get; }

        /// <summary>
        /// Cancels the download.
        /// </summary>
        void Cancel();

        /// <summary>
        /// Starts the download of the current attachment of a document
        /// </summary>
        Task<Notification> StartAsync(ISaveServerDocumentContentHandler saveServerContentHandler, IOperationContext<WorkManagerContext> context);

        /// <summary>
        /// Starts the download of the current attachment of a document
        /// </summary>
        void Start(ISaveServerDocumentContentHandler saveServerContentHandler, IOperationContext<WorkManagerContext> context);
    }
}
