/*
 * Entry point to storage: local, roaming and external roots are fixed properties, and two async
 * lookups resolve a full path to an IFile or an IFolder.
 */
using System.Threading;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.Core.Platform
{
    public interface IFileSystem
    {
        IExternalStorage ExternalStorage { get; }
        IFolder LocalStorage { get; }
        IFolder RoamingStorage { get; }
        Task<IFile> GetFileFromPathAsync(string path, CancellationToken cancellationToken = default(CancellationToken));
        Task<IFolder> GetFolderFromPathAsync(string path, CancellationToken cancellationToken = default(CancellationToken));
    }
}
