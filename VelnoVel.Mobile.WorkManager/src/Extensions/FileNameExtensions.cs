namespace VelnoVel.Mobile.WorkManager.Extensions
{
    public static class FileNameExtensions
    {
        /// <summary>
        /// The file name with one lowercase extension, as WorkOrderAttachmentsHelper.FileNameExtension gives it.
        /// </summary>
        public static string FileNameExtension(this string fileName, string extension)
        {
            return ViewModels.WorkOrderAttachmentsHelper.FileNameExtension(fileName, extension);
        }
    }
}
