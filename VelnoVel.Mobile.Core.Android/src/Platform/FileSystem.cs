/*
 * Maps the app's storage interfaces onto the device file system through System.IO. Each call does
 * its work synchronously and hands back an already completed task. FileSystem gives the root
 * folders and looks up paths; FileSystemFolder and FileSystemFile only hold a path and act on it
 * at call time, so they keep no open handles and the disk can change between calls. The async
 * methods check the cancellation token once, before any work. Building a FileSystemFolder creates
 * its directory, so every folder object made here, including those from listings, leaves its
 * directory on disk. Name collisions in folders and moves are settled by the same " (n)"
 * numbering, starting at 2.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;

namespace VelnoVel.Mobile.Core.Platform
{
    /// <summary>
    /// The app's storage: LocalStorage is the app's files folder, ExternalStorage the shared public folders. A path
    /// that does not exist gives null.
    /// </summary>
    public class FileSystem : IFileSystem
    {
        /// <summary>
        /// Created once per FileSystem; its folder properties build a new folder object on each
        /// read.
        /// </summary>
        public IExternalStorage ExternalStorage { get; } = new ExternalStorageFolders();

        /// <summary>
        /// Each read wraps the files directory afresh; the constructor makes the directory if it is
        /// missing.
        /// </summary>
        public IFolder LocalStorage => new FileSystemFolder(Application.Context.FilesDir.AbsolutePath);

        /// <summary>
        /// Always null, so callers must cope with having no roaming folder.
        /// </summary>
        public IFolder RoamingStorage => null;

        public Task<IFile> GetFileFromPathAsync(string path, CancellationToken cancellationToken = default(CancellationToken))
        {
            cancellationToken.ThrowIfCancellationRequested();
            // A missing path gives null rather than an exception; a directory path also gives
            // null, since File.Exists is false for directories.
            return Task.FromResult<IFile>(File.Exists(path) ? new FileSystemFile(path) : null);
        }

        public Task<IFolder> GetFolderFromPathAsync(string path, CancellationToken cancellationToken = default(CancellationToken))
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Existence is checked first because the FileSystemFolder constructor would otherwise
            // create the directory.
            return Task.FromResult<IFolder>(Directory.Exists(path) ? new FileSystemFolder(path) : null);
        }

        private class ExternalStorageFolders : IExternalStorage
        {
            public IFolder Downloads => Public(Android.OS.Environment.DirectoryDownloads);

            public IFolder Movies => Public("Movies");

            public IFolder Music => Public("Music");

            public IFolder Pictures => Public(Android.OS.Environment.DirectoryPictures);

            /// <summary>
            /// Each read resolves the shared public directory of that type and, through the
            /// constructor, creates it if it is missing.
            /// </summary>
            private static IFolder Public(string type) =>
                new FileSystemFolder(Android.OS.Environment.GetExternalStoragePublicDirectory(type).AbsolutePath);
        }
    }

    public class FileSystemFolder : IFolder
    {
        /// <summary>
        /// The folder is created if it does not exist yet.
        /// </summary>
        public FileSystemFolder(string path)
        {
            Path = path;
            // CreateDirectory does nothing for an existing directory, so wrapping an existing
            // folder leaves it untouched.
            Directory.CreateDirectory(path);
        }

        /// <summary>
        /// The trailing separator is trimmed so "/data/files/" gives "files"; without the trim
        /// GetFileName would return an empty string.
        /// </summary>
        public string Name => System.IO.Path.GetFileName(Path.TrimEnd(System.IO.Path.DirectorySeparatorChar));

        public string Path { get; }

        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default(CancellationToken))
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Unique throws for FailIfExists on a taken name, otherwise gives the path to use.
            var path = Unique(desiredName, option, File.Exists);
            // An empty file is written when the path is new or when replacing; with any other
            // option an existing file keeps its content. Example: with "a.txt" taken and
            // GenerateUniqueName, the path is "a (2).txt" and it is created empty.
            if (!File.Exists(path) || option == CreationCollisionOption.ReplaceExisting)
                File.WriteAllBytes(path, Array.Empty<byte>());
            return Task.FromResult<IFile>(new FileSystemFile(path));
        }

        public Task<IFile> GetFileAsync(string name, CancellationToken cancellationToken = default(CancellationToken))
        {
            cancellationToken.ThrowIfCancellationRequested();
            var path = System.IO.Path.Combine(Path, name);
            if (!File.Exists(path))
                throw new FileNotFoundException("File not found", path);
            return Task.FromResult<IFile>(new FileSystemFile(path));
        }

        public Task<IList<IFile>> GetFilesAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Lists direct files only, not those in subfolders; ToList makes the result a snapshot
            // taken at call time.
            return Task.FromResult<IList<IFile>>(Directory.GetFiles(Path).Select(f => (IFile)new FileSystemFile(f)).ToList());
        }

        public Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default(CancellationToken))
        {
            cancellationToken.ThrowIfCancellationRequested();
            var path = Unique(desiredName, option, Directory.Exists);
            // Directory.Delete without the recursive flag throws IOException for a non-empty
            // folder; an empty one is removed, and the constructor on the next line makes it
            // again.
            if (Directory.Exists(path) && option == CreationCollisionOption.ReplaceExisting)
                Directory.Delete(path);
            return Task.FromResult<IFolder>(new FileSystemFolder(path));
        }

        public Task<IFolder> GetFolderAsync(string name, CancellationToken cancellationToken = default(CancellationToken))
        {
            cancellationToken.ThrowIfCancellationRequested();
            var path = System.IO.Path.Combine(Path, name);
            if (!Directory.Exists(path))
                throw new DirectoryNotFoundException("Folder not found: " + path);
            return Task.FromResult<IFolder>(new FileSystemFolder(path));
        }

        public Task<IList<IFolder>> GetFoldersAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Each subfolder is wrapped; CreateDirectory on an existing directory has no effect.
            return Task.FromResult<IList<IFolder>>(Directory.GetDirectories(Path).Select(d => (IFolder)new FileSystemFolder(d)).ToList());
        }

        public Task<ExistenceCheckResult> CheckExistsAsync(string name, CancellationToken cancellationToken = default(CancellationToken))
        {
            cancellationToken.ThrowIfCancellationRequested();
            var path = System.IO.Path.Combine(Path, name);
            // A file is checked first, then a folder; anything else is NotFound.
            return Task.FromResult(File.Exists(path) ? ExistenceCheckResult.FileExists
                : Directory.Exists(path) ? ExistenceCheckResult.FolderExists
                : ExistenceCheckResult.NotFound);
        }

        public Task DeleteAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            cancellationToken.ThrowIfCancellationRequested();
            // A missing folder is not an error here, unlike FileSystemFile.DeleteAsync, which
            // throws. The delete is not recursive.
            if (Directory.Exists(Path))
                Directory.Delete(Path);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The path for desiredName: an existing name fails with FailIfExists and gets " (n)" added with
        /// GenerateUniqueName.
        /// </summary>
        private string Unique(string desiredName, CreationCollisionOption option, Func<string, bool> exists)
        {
            // The exists predicate lets files and folders share this logic, each checked only
            // against its own kind.
            var path = System.IO.Path.Combine(Path, desiredName);
            if (!exists(path))
                return path;
            switch (option)
            {
                case CreationCollisionOption.FailIfExists:
                    throw new IOException("Already exists: " + path);
                case CreationCollisionOption.GenerateUniqueName:
                    var name = System.IO.Path.GetFileNameWithoutExtension(desiredName);
                    var extension = System.IO.Path.GetExtension(desiredName);
                    // No upper bound: the loop ends at the first free name. Example: "report.pdf"
                    // and "report (2).pdf" exist, so "report (3).pdf" is returned.
                    for (var n = 2; ; n++)
                    {
                        var candidate = System.IO.Path.Combine(Path, name + " (" + n + ")" + extension);
                        if (!exists(candidate))
                            return candidate;
                    }
                default:
                    // Any other option returns the taken path and the caller decides what to do
                    // with it.
                    return path;
            }
        }
    }

    public class FileSystemFile : IFile
    {
        public FileSystemFile(string path)
        {
            Path = path;
        }

        public string Name => System.IO.Path.GetFileName(Path);

        /// <summary>
        /// The setter is private so MoveAsync can point this object at the file's new place.
        /// </summary>
        public string Path { get; private set; }

        public Task<Stream> OpenAsync(FileAccess fileAccess, CancellationToken cancellationToken = default(CancellationToken))
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Reading allows others to keep writing through FileShare.ReadWrite. Any write mode
            // uses OpenOrCreate, which does not truncate, so writing fewer bytes than the file
            // holds leaves the old tail unless the caller shortens the stream.
            Stream stream = fileAccess == FileAccess.Read
                ? new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)
                : new FileStream(Path, FileMode.OpenOrCreate, fileAccess, FileShare.Read);
            return Task.FromResult(stream);
        }

        public Task DeleteAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            cancellationToken.ThrowIfCancellationRequested();
            // A missing file throws, unlike the folder delete.
            if (!File.Exists(Path))
                throw new FileNotFoundException("File not found", Path);
            File.Delete(Path);
            return Task.CompletedTask;
        }

        public Task RenameAsync(string newName, NameCollisionOption collisionOption = NameCollisionOption.FailIfExists, CancellationToken cancellationToken = default(CancellationToken))
        {
            // A rename is a move inside the same directory; its default collision option is
            // FailIfExists, whereas MoveAsync defaults to ReplaceExisting.
            return MoveAsync(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Path), newName), collisionOption, cancellationToken);
        }

        public Task MoveAsync(string newPath, NameCollisionOption collisionOption = NameCollisionOption.ReplaceExisting, CancellationToken cancellationToken = default(CancellationToken))
        {
            cancellationToken.ThrowIfCancellationRequested();
            var target = newPath;
            if (File.Exists(target))
            {
                switch (collisionOption)
                {
                    case NameCollisionOption.FailIfExists:
                        throw new IOException("Already exists: " + target);
                    case NameCollisionOption.ReplaceExisting:
                        File.Delete(target);
                        break;
                    default:
                        var folder = System.IO.Path.GetDirectoryName(target);
                        var name = System.IO.Path.GetFileNameWithoutExtension(target);
                        var extension = System.IO.Path.GetExtension(target);
                        // The name and extension are taken from the first target, so suffixes do
                        // not pile up: "a.txt" taken tries "a (2).txt", then "a (3).txt", and so
                        // on.
                        for (var n = 2; File.Exists(target); n++)
                            target = System.IO.Path.Combine(folder, name + " (" + n + ")" + extension);
                        break;
                }
            }

            File.Move(Path, target);
            // Path changes only after File.Move returns, so a move that throws leaves the object
            // on the old file.
            Path = target;
            return Task.CompletedTask;
        }
    }
}
