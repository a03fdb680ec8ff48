using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Tasks
{
    public class DocumentDownloadTaskProgress
    {
        #region Constructors

        public DocumentDownloadTaskProgress(DownloadDocumentRequest document, DownloadProcessStatus downloadStatus)
        {
            Document = document;
            DownloadStatus = downloadStatus;

            BytesProgress = new BytesProgress();
        }

        #endregion

        #region Providers

        public BytesProgress BytesProgress { get; private set; }
        public DownloadDocumentRequest Document { get; private set; }
        public IFile DownloadedFile { get; private set; }
        public DownloadProcessStatus DownloadStatus { get; private set; }
        public string ErrorMessage { get; set; }

        #endregion

        #region Methods

        public void BytesDownloaded(BytesProgress bytesProgress)
        {
            // Byte updates that arrive while the status is not Downloading, such as after a
            // cancel, are dropped.
            if (DownloadStatus != DownloadProcessStatus.Downloading)
            {
                return;
            }

            // Logs only at multiples of 25: for example, 50 is logged and 37 is not.
            if (bytesProgress.PercentageComplete % 25 == 0)
            {
                Mxp.Logger.Debug("Document download progress {0} :{1}", bytesProgress, Document.FileName);
            }

            BytesProgress = bytesProgress;
            PublishProgressUpdate();
        }

        public void Cancel()
        {
            // Cancelling outside Downloading is a no-op, so a finished or failed download keeps
            // its status.
            if (DownloadStatus != DownloadProcessStatus.Downloading)
            {
                return;
            }

            Mxp.Logger.Debug("Document download canceled: {0}", Document.FileName);

            DownloadStatus = DownloadProcessStatus.ToDownload;
            DownloadedFile = null;
            PublishProgressUpdate();
        }

        public void Complete()
        {
            Mxp.Logger.Debug("Document cleanup completed: {0}", Document.FileName);
            // Leaves the status unchanged, so after FileStored it stays Downloaded with no file
            // reference kept.
            DownloadedFile = null;
            PublishProgressUpdate();
        }

        public void Error(string errorMessage)
        {
            Mxp.Logger.Error("Document download failed: {0}", Document.FileName);
            DownloadStatus = DownloadProcessStatus.ToDownload;
            DownloadedFile = null;
            PublishProgressUpdate(errorMessage);
        }

        public void FileDownloaded(IFile file)
        {
            Mxp.Logger.Debug("Document downloaded completed: {0}", Document.FileName);

            DownloadedFile = file;
            PublishProgressUpdate();
        }

        public void FileStored()
        {
            Mxp.Logger.Debug("Document stored in DB: {0}", Document.FileName);

            DownloadStatus = DownloadProcessStatus.Downloaded;
            PublishProgressUpdate();
        }

        public void Start()
        {
            Mxp.Logger.Debug("Document download started: {0}", Document.FileName);

            DownloadStatus = DownloadProcessStatus.Downloading;
            PublishProgressUpdate();
        }
        #endregion

        #region Private Methods

        private void PublishProgressUpdate(string errorMessage = null)
        {
            // Every update except Error clears ErrorMessage, so it describes only the latest
            // update.
            ErrorMessage = errorMessage;
            Mxp.Dispatcher.Invoke(() => Mxp.Messenger.Publish(new DocumentDownloadProgressUpdateEvent(this, new DocumentDownloadProgressUpdate(this))));
        }
        #endregion
    }
}
