/*
 * Carries the outcome of a FileRepository save: the notification items, the number of bytes
 * written, and the saved file's path, which is null when saving failed.
 */
using VelnoVel.Core;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public class SaveFileResult
    {
        public SaveFileResult(Notification notification, long contentLength, string filePath = null)
        {
            Notification = notification;
            ContentLength = contentLength;
            FilePath = filePath;
        }

        public long ContentLength { get; private set; }
        public string FilePath { get; }

        public Notification Notification { get; private set; }
    }
}
