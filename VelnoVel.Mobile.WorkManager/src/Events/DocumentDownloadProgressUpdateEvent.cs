/*
 * Wraps a DocumentDownloadTaskProgress for the MvvmCross messenger and derives status flags from
 * its DownloadStatus. Subscribers can tell in-progress, cancelled and completed downloads apart
 * without inspecting the progress object.
 */
using System;
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.Tasks;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class DocumentDownloadProgressUpdateEvent : MvxMessage
    {
        public DocumentDownloadProgressUpdateEvent(object sender, DocumentDownloadProgressUpdate args) : base(sender)
        {
            Args = args;
        }

        public DocumentDownloadProgressUpdate Args { get; }
    }
    
    public class DocumentDownloadProgressUpdate
    {
        public DocumentDownloadProgressUpdate(DocumentDownloadTaskProgress progress)
        {
            Progress = progress;
            // The error message is a snapshot taken at construction, while the status flags below
            // read the progress object live.
            ErrorMessage = progress.ErrorMessage;
        }
        
        /// <summary>
        /// Requires the document to have an OfflineStoreId; reading Value when it is empty throws
        /// InvalidOperationException.
        /// </summary>
        public int DocumentId => Progress.Document.OfflineStoreId!.Value;
        public string ErrorMessage { get; private set; }

        public bool IsCanceled => this.Progress.DownloadStatus == Models.DownloadProcessStatus.ToDownload;

        /// <summary>
        /// Completion needs both the Downloaded status and a null DownloadedFile.
        /// </summary>
        public bool IsCompleted => Progress.DownloadStatus == Models.DownloadProcessStatus.Downloaded && Progress.DownloadedFile is null;

        public bool IsInProgress => Progress.DownloadStatus == Models.DownloadProcessStatus.Downloading;

        public DocumentDownloadTaskProgress Progress { get; private set; }
    }
}
