using VelnoVel.Core.Net.Http.Formatting;

namespace VelnoVel.Mobile.WorkManager.Services
{
    /// <summary>
    /// One file type the server's file store accepts, as read from the supported file types list.
    /// </summary>
    public class FileStoreSettingsFileTypeGetOutput : IHttpEntity
    {
        public string Extension { get; set; }
        public string GroupName { get; set; }
        public string MimeType { get; set; }
    }
}
