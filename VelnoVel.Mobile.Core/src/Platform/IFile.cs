/*
 * File handle giving a name and path, a Stream opened for the requested FileAccess, and async
 * delete, rename and move, each cancellable.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.Core.Platform
{
    public interface IFile
    {
        string Name { get; }
        string Path { get; }
        Task<Stream> OpenAsync(FileAccess fileAccess, CancellationToken cancellationToken = default(CancellationToken));
        Task DeleteAsync(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Rename defaults to FailIfExists while MoveAsync defaults to ReplaceExisting, so a name
        /// clash behaves differently unless the option is passed.
        /// </summary>
        Task RenameAsync(
            string newName,
            NameCollisionOption collisionOption = NameCollisionOption.FailIfExists,
            CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// A move onto an existing path replaces it by default; pass FailIfExists or
        /// GenerateUniqueName to keep the target.
        /// </summary>
        Task MoveAsync(
            string newPath,
            NameCollisionOption collisionOption = NameCollisionOption.ReplaceExisting,
            CancellationToken cancellationToken = default(CancellationToken));
    }
}
