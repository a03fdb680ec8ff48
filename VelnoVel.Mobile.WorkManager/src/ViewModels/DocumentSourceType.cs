/*
 * Names the three document sources: Photo, FileSystem and Document.
 */
namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public enum DocumentSourceType
    {
        Photo,
        FileSystem,
        Document
    }
}
