/*
 * Result of IFolder.CheckExistsAsync: the name is absent, a file, or a folder.
 */
namespace VelnoVel.Mobile.Core.Platform
{
    public enum ExistenceCheckResult
    {
        NotFound,
        FileExists,
        FolderExists
    }
}
