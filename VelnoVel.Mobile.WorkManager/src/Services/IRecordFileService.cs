namespace VelnoVel.Mobile.WorkManager.Services
{
    /// <summary>
    /// Downloads files held on server records, such as the files behind document links.
    /// </summary>
    public interface IRecordFileService : IDocumentDownloadService
    {
    }
}
