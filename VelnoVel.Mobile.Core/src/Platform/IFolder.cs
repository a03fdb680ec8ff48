/*
 * Folder handle for creating, fetching and listing child files and folders, probing a name, and
 * deleting itself; every operation is async and takes an optional CancellationToken.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.Core.Platform
{
    public interface IFolder
    {
        string Name { get; }
        string Path { get; }

        /// <summary>
        /// The collision option has no default here, so each caller must pick one of the four
        /// CreationCollisionOption values, including OpenIfExists, which NameCollisionOption lacks.
        /// </summary>
        Task<IFile> CreateFileAsync(
            string desiredName,
            CreationCollisionOption option,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<IFile> GetFileAsync(
            string name,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<IList<IFile>> GetFilesAsync(
            CancellationToken cancellationToken = default(CancellationToken));

        Task<IFolder> CreateFolderAsync(
            string desiredName,
            CreationCollisionOption option,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<IFolder> GetFolderAsync(
            string name,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<IList<IFolder>> GetFoldersAsync(
            CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Tells whether a child name is absent, a file or a folder, so a caller can choose between
        /// GetFileAsync and GetFolderAsync before calling either.
        /// </summary>
        Task<ExistenceCheckResult> CheckExistsAsync(string name,
            CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Takes no name, so it acts on the folder this handle stands for rather than on a child.
        /// </summary>
        Task DeleteAsync(CancellationToken cancellationToken = default(CancellationToken));
    }
}
