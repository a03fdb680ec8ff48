/*
 * Input for a save-downloads command: the user profile connection id and the records downloaded
 * from the server, both fixed at construction.
 */
namespace VelnoVel.Mobile.WorkManager.Commands
{
    using System.Collections.Generic;

    public class SaveDownloadsContext<T>
    {
        public SaveDownloadsContext(int userProfileConnectionId, List<T> downloadedRecords)
        {
            UserProfileConnectionId = userProfileConnectionId;
            DownloadedRecords = downloadedRecords;
        }

        public List<T> DownloadedRecords { get; }

        public int UserProfileConnectionId { get; }
    }
}
