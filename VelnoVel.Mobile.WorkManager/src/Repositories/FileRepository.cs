/*
 * Stores, reads, checks and deletes local files for one user profile connection. Files sit in a
 * folder chain under local storage: the app name, then the connection id, then the location name.
 * Files are named either by a numeric id or by a name the caller supplies, and each id- or
 * name-based method resolves its folder through CreateLocalFolder before touching the file. Reads
 * never hand out the stored file itself: OpenFileAsync and OpenTempPhotoFileAsync copy it into a
 * new GUID-named file made by CreateTemporaryFileAsync and return that copy. The delete, open and
 * save paths share one _lock and report failures as notification items and log entries rather than
 * exceptions.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.Core.Threading;
using VelnoVel.Mobile.WorkManager.Resources;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public class FileRepository : IFileRepository
    {
        /// <summary>
        /// One lock per repository instance, not per file. Every locked delete, open or save waits
        /// for any other one in flight, whatever file or user it targets. CreateTemporaryFileAsync,
        /// both ExistsAsync overloads and DeleteAllFilesInTempFolderAsync take no lock.
        /// </summary>
        private readonly AsyncLock _lock = new AsyncLock();

        /// <summary>
        /// Creates an empty file named by a fresh GUID in a Temp folder directly under local
        /// storage, outside the app-name and connection-id folders that CreateLocalFolder builds.
        /// OpenIfExists reuses that folder on later calls, and the random name keeps copies apart.
        /// The open methods call this while they hold _lock.
        /// </summary>
        public async Task<VelnoVel.Mobile.Core.Platform.IFile> CreateTemporaryFileAsync()
        {
            Guid outputFileName = Guid.NewGuid();

            return await (await VelnoVel.Mobile.Core.Mxp.Platform.FileSystem.LocalStorage.CreateFolderAsync(FileLocation.Temp.GetEnumEntityValue<string>(), CreationCollisionOption.OpenIfExists)).CreateFileAsync(outputFileName.ToString(), CreationCollisionOption.ReplaceExisting);
        }

        /// <summary>
        /// DeleteAllFilesInTempFolderAsync() Delete all files in the temp folder
        /// </summary>
        public async Task<Notification> DeleteAllFilesInTempFolderAsync(int userProfileConnectionId)
        {
            FileLocation location = FileLocation.Temp;

            Notification results = new Notification();
            // Targets the user's Temp folder, not the root Temp folder that CreateTemporaryFileAsync
            // writes copies into, so those copies are not removed here.
            IFolder folder = await CreateLocalFolder(userProfileConnectionId, location.GetEnumEntityValue<string>());

            Logger.Debug("File Repository: START Deleting All Files in Temp Folder {0}", folder.Path);
            string filePath;
            // Takes no lock itself. Each file is deleted by a separate DeleteTempPhotoAsync call
            // that acquires _lock, so other locked operations can run between deletes. Each file's
            // full Path, not a bare name, is passed as the name to look up, and every notification
            // from those calls is merged into the returned result.
            foreach (IFile file in await folder.GetFilesAsync())
            {
                filePath = file.Path;
                results.AddRange( await DeleteTempPhotoAsync(userProfileConnectionId, location, filePath));
            }

            Logger.Debug("File Repository: END Deleting All Files in Temp Folder {0}", folder.Path);
           
            // An empty folder yields an empty Notification.
            return results;
        }

        /// <summary>
        /// Deletes the file named by fileId in the connection's location folder; a fileId of 1234
        /// becomes the name "1234", and the invariant culture keeps that text independent of device
        /// settings. Everything after the lock is inside the try, so a folder or delete failure is
        /// logged and returned as a DeleteFileFailed item instead of thrown.
        /// </summary>
        public async Task<Notification> DeleteFileAsync(int userProfileConnectionId, FileLocation location, long fileId)
        {
            //Do not allow concurrent saves to same file.
            using (await _lock.LockAsync())
            {
                Notification results = new Notification();

                try
                {
                    IFolder folder = await CreateLocalFolder(userProfileConnectionId, location.GetEnumEntityValue<string>());

                    Logger.Debug("File Repository: Deleting {0}/{1}", folder.Path, fileId);
                    // Checking first sends a missing file to the separate notification below
                    // instead of into the catch block.
                    if (await folder.CheckExistsAsync(fileId.ToString(CultureInfo.InvariantCulture)) ==
                        ExistenceCheckResult.FileExists)
                    {
                        IFile file = await folder.GetFileAsync(fileId.ToString(CultureInfo.InvariantCulture));
                        await file.DeleteAsync();
                    }
                    else
                    {
                        // A missing file is reported only at Information severity, so deleting something
                        // already gone does not show up as a user-facing failure.
                        results.Add(new NotificationItem(
                            string.Format(CultureInfo.InvariantCulture, AppResources.DeleteFailedFileDoesNotExist,
                                folder.Path,
                                fileId), SeverityType.Information));
                    }
                }
                catch (Exception ex)
                {
                    //Log exception and send message
                    results.Add(new NotificationItem(AppResources.DeleteFileFailed));
                    Logger.Error(ex, "File Repository: Delete File {0} from {1} - Failed", fileId,
                        location.GetEnumEntityValue<string>());
                }

                return results;
            }
        }

        /// <summary>
        /// Same flow as DeleteFileAsync, but the file is looked up by the given string exactly as
        /// passed rather than by an id; DeleteAllFilesInTempFolderAsync passes full file paths
        /// here.
        /// </summary>
        public async Task<Notification> DeleteTempPhotoAsync(int userProfileConnectionId, FileLocation location, string fullFileName)
        {
            using (await _lock.LockAsync())
            {
                Notification results = new Notification();

                try
                {
                    IFolder folder = await CreateLocalFolder(userProfileConnectionId, location.GetEnumEntityValue<string>());

                    Logger.Debug("File Repository: Deleting {0}/{1}", folder.Path, fullFileName);
                    if (await folder.CheckExistsAsync(fullFileName) == ExistenceCheckResult.FileExists)
                    {
                        IFile file = await folder.GetFileAsync(fullFileName);
                        await file.DeleteAsync();
                    }
                    else
                    {
                        results.Add(new NotificationItem(
                            string.Format(CultureInfo.InvariantCulture, AppResources.DeleteFailedFileDoesNotExist,
                                folder.Path,
                                fullFileName), SeverityType.Information));
                    }
                }
                catch (Exception ex)
                {
                    //Log exception and send message
                    results.Add(new NotificationItem(AppResources.DeleteFileFailed));
                    Logger.Error(ex, "File Repository: Delete File {0} from {1} - Failed", fullFileName,
                        location.GetEnumEntityValue<string>());
                }

                return results;
            }
        }

        /// <summary>
        /// Takes no lock and has no try, so folder or check failures propagate to the caller.
        /// Resolving the folder through CreateLocalFolder creates any missing folders in the chain,
        /// so even a check can leave empty folders behind.
        /// </summary>
        public async Task<bool> ExistsAsync(int userProfileConnectionId, FileLocation location, long fileId)
        {
            IFolder folder = await CreateLocalFolder(userProfileConnectionId, location.GetEnumEntityValue<string>());
            return await folder.CheckExistsAsync(fileId.ToString(CultureInfo.InvariantCulture)) == ExistenceCheckResult.FileExists;
        }

        /// <summary>
        /// Resolves an absolute path directly, bypassing the connection folder layout; the file
        /// counts as present whenever GetFileFromPathAsync returns a non-null file.
        /// </summary>
        public async Task<bool> ExistsAsync(string filePath)
        {
            return await VelnoVel.Mobile.Core.Mxp.Platform.FileSystem.GetFileFromPathAsync(filePath) != null;
        }

        /// <summary>
        /// Returns null when the file is missing or any step fails, and reports why by adding to
        /// the caller's results rather than to a new Notification. The caller must therefore pass a
        /// non-null collection and check it alongside the return value.
        /// </summary>
        public async Task<DocumentContent> OpenFileAsync(int userProfileConnectionId, FileLocation location, long fileId,
            Notification results)
        {
            //Do not allow concurrent saves to same file.
            using (await _lock.LockAsync())
            {
                DocumentContent documentContent = null;
                try
                {
                    IFolder folder = await CreateLocalFolder(userProfileConnectionId, location.GetEnumEntityValue<string>());

                    Logger.Debug("File Repository: Fetching {0}/{1}", folder.Path, fileId);
                    IFile temporaryFile;
                    if (await folder.CheckExistsAsync(fileId.ToString(CultureInfo.InvariantCulture)) ==
                        ExistenceCheckResult.FileExists)
                    {
                        IFile file = await folder.GetFileAsync(fileId.ToString(CultureInfo.InvariantCulture));
                        // The copy goes to the root Temp folder from CreateTemporaryFileAsync and
                        // is not removed by this method, so each successful open leaves one
                        // GUID-named file there.
                        temporaryFile = await CreateTemporaryFileAsync();

                        //Stream content copied to temporary file 
                        using (Stream source = await file.OpenAsync(FileAccess.Read))
                        using (Stream target = await temporaryFile.OpenAsync(FileAccess.ReadWrite))
                        {
                            // Flushing before the streams are disposed ensures the whole copy has
                            // reached the temporary file before DocumentContent wraps it.
                            await source.CopyToAsync(target);
                            await target.FlushAsync();
                        }

                        //return content from temporary file so originals are not locked.
                        documentContent = new DocumentContent(temporaryFile);
                    }
                    else
                    {
                        results.Add(new NotificationItem(string.Format(CultureInfo.InvariantCulture,
                            AppResources.FileDoesNotExist,
                            folder.Path, fileId)));
                    }
                }
                catch (Exception ex)
                {
                    //Log exception and send message
                    results.Add(new NotificationItem(AppResources.OpenFileFailed));
                    Logger.Error(ex, "File Repository: Fetch File {0} from {1} - Failed", fileId,
                        location.GetEnumEntityValue<string>());
                }

                return documentContent;
            }
        }

        /// <summary>
        /// Same copy-to-temporary flow as OpenFileAsync, but the file is found by the given name
        /// instead of a numeric id; a missing file adds a FileDoesNotExist item naming that file
        /// and returns null.
        /// </summary>
        public async Task<DocumentContent> OpenTempPhotoFileAsync(int userProfileConnectionId, FileLocation location, string filename,
            Notification results)
        {
            //Do not allow concurrent saves to same file.
            using (await _lock.LockAsync())
            {
                DocumentContent documentContent = null;
                try
                {
                    IFolder folder = await CreateLocalFolder(userProfileConnectionId, location.GetEnumEntityValue<string>());

                    Logger.Debug("File Repository: Fetching {0}/{1}", folder.Path, filename);
                    IFile temporaryFile;
                    if (await folder.CheckExistsAsync(filename) ==
                        ExistenceCheckResult.FileExists)
                    {
                        IFile file = await folder.GetFileAsync(filename);
                        temporaryFile = await CreateTemporaryFileAsync();

                        //Stream content copied to temporary file 
                        using (Stream source = await file.OpenAsync(FileAccess.Read))
                        using (Stream target = await temporaryFile.OpenAsync(FileAccess.ReadWrite))
                        {
                            await source.CopyToAsync(target);
                            await target.FlushAsync();
                        }

                        //return content from temporary file so originals are not locked.
                        documentContent = new DocumentContent(temporaryFile);
                    }
                    else
                    {
                        results.Add(new NotificationItem(string.Format(CultureInfo.InvariantCulture,
                            AppResources.FileDoesNotExist,
                            folder.Path, filename)));
                    }
                }
                catch (Exception ex)
                {
                    //Log exception and send message
                    results.Add(new NotificationItem(AppResources.OpenFileFailed));
                    Logger.Error(ex, "File Repository: Fetch File {0} from {1} - Failed", filename,
                        location.GetEnumEntityValue<string>());
                }

                return documentContent;
            }
        }

        /// <summary>
        /// Writes content to the file named by fileId, replacing any earlier file of that name. On
        /// success the result carries the written length and the file's path; on failure it carries
        /// a SaveFileFailed item, a length of 0 and a null path.
        /// </summary>
        public async Task<SaveFileResult> SaveFileAsync(int userProfileConnectionId, FileLocation location, long fileId,Stream content)
        {
            //Do not allow concurrent saves to same file.
            using (await _lock.LockAsync())
            {
                // Runs before the try, so whatever it raises for a null stream reaches the caller
                // instead of becoming a notification.
                Check.ArgumentNotNull(content, nameof(content));

                long savedSize = 0L;
                string filePath = null;
                Notification results = new Notification();

                try
                {
                    IFolder folder = await CreateLocalFolder(userProfileConnectionId, location.GetEnumEntityValue<string>());
                    Logger.Debug("File Repository: Saving {0}/{1}", folder.Path, fileId);
                    // ConfigureAwait(false) lets the rest resume on any thread; _lock stays held
                    // by the using block until the method returns.
                    IFile file = await folder.CreateFileAsync(fileId.ToString(CultureInfo.InvariantCulture), CreationCollisionOption.ReplaceExisting).ConfigureAwait(false);

                    using (Stream output = await file.OpenAsync(FileAccess.ReadWrite).ConfigureAwait(false))
                    {
                        // Writing starts at position 0 of the output, while CopyToAsync reads
                        // content from its current position, so a stream the caller has already
                        // partly read saves only its remainder.
                        output.Seek(0L, SeekOrigin.Begin);
                        await content.CopyToAsync(output).ConfigureAwait(false);
                        await output.FlushAsync().ConfigureAwait(false);
                        // Read after the flush, so it is the size of the written file; saving a
                        // 2048-byte stream from its start gives a ContentLength of 2048.
                        savedSize = output.Length;
                    }
                    // Set only after the write succeeds, which keeps FilePath null whenever an
                    // exception was caught.
                    filePath = file.Path;
                }
                catch (Exception ex)
                {
                    //Log exception and send message
                    results.Add(new NotificationItem(AppResources.SaveFileFailed));
                    Logger.Error(ex, "File Repository: Save File {0} to {1} - Failed", fileId, location.GetEnumEntityValue<string>());
                }
              
                return new SaveFileResult(results, savedSize, filePath: filePath);
            }
        }

        /// <summary>
        /// Saves content under a caller-chosen name without overwriting, because FailIfExists makes
        /// an existing file an error. Folder resolution and writing sit in separate try blocks so
        /// that a folder failure stops the method before folder is used.
        /// </summary>
        public async Task<SaveFileResult> SaveFileTempMediaAsync(int userProfileConnectionId, FileLocation location, string filename, Stream content)
        { 
            //Do not allow concurrent saves to same file.
            using (await _lock.LockAsync())
            {
                Check.ArgumentNotNull(content, nameof(content));

                long savedSize = 0L;
                string filePath = null;
                Notification results = new Notification();

                IFolder folder = null;
                try
                {
                    folder =
                        await CreateLocalFolder(userProfileConnectionId, location.GetEnumEntityValue<string>());
                }
                catch (Exception ex)
                {
                    //Log exception and send message
                    results.Add(new NotificationItem(AppResources.SaveFileFailed));
                    Logger.Error(ex, "File Repository: Save File {0} to {1} - Failed", filename,
                        location.GetEnumEntityValue<string>());
                }

                // results holds an item here only if the folder step threw, in which case folder
                // is still null and the write is skipped.
                if (results.IsValid())
                {
                    try
                    {
                        Logger.Debug("File Repository: Saving {0}/{1}", folder.Path, filename);
                        IFile file = await folder.CreateFileAsync(filename, CreationCollisionOption.FailIfExists).ConfigureAwait(false);

                        using (Stream output = await file.OpenAsync(FileAccess.ReadWrite).ConfigureAwait(false))
                        {
                            output.Seek(0L, SeekOrigin.Begin);
                            await content.CopyToAsync(output).ConfigureAwait(false);
                            await output.FlushAsync().ConfigureAwait(false);
                            savedSize = output.Length;
                        }

                        filePath = file.Path;
                    }
                    catch (IOException e) when (File.Exists(
                        $"{folder.Path}/{filename}"))
                    {
                        // Reached only when the write raised an IOException and the filter then
                        // finds a file at folder.Path/filename. This tells an existing name under
                        // FailIfExists apart from other IO errors, which fall through to the
                        // general SaveFileFailed catch.
                        results.Add(new NotificationItem(string.Format(CultureInfo.InvariantCulture,
                            AppResources.FileExists, filename)));
                        Logger.Error(e, "File Repository: Save File {0} to {1} - Failed",
                            filename, location.GetEnumEntityValue<string>());
                    }
                    catch (Exception ex)
                    {
                        //Log exception and send message
                        results.Add(new NotificationItem(AppResources.SaveFileFailed));
                        Logger.Error(ex, "File Repository: Save File {0} to {1} - Failed", filename,
                            location.GetEnumEntityValue<string>());
                    }
                }

                // As in SaveFileAsync, a failed save returns a length of 0 and a null path along
                // with its notification items.
                return new SaveFileResult(results, savedSize, filePath: filePath);
            }
        }

        /// <summary>
        /// Builds or opens, in order, the app-name folder, the connection-id folder and the given
        /// folder under local storage. Each step uses OpenIfExists, so repeated calls reuse the
        /// same folders; connection id 7 and folder "Docs" resolve to &lt;app name&gt;/7/Docs.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private async Task<IFolder> CreateLocalFolder(int userProfileConnectionId, string folder)
        {
            return await (await (await VelnoVel.Mobile.Core.Mxp.Platform.FileSystem.LocalStorage.CreateFolderAsync(Mxp.App.Name, CreationCollisionOption.OpenIfExists)).CreateFolderAsync(userProfileConnectionId.ToString(CultureInfo.InvariantCulture), CreationCollisionOption.OpenIfExists)).CreateFolderAsync(folder, CreationCollisionOption.OpenIfExists);
        }
    }
}
