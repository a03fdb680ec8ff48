using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using VelnoVel.Core;
using VelnoVel.Core.Logging;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Device;
using VelnoVel.Mobile.Core.Notifications;
using VelnoVel.Mobile.Core.Notifications.Toasts;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;
using VelnoVel.Mobile.WorkManager.Validators;

using static VelnoVel.Mobile.Core.Mxp;

using ILogger = VelnoVel.Core.Logging.ILogger;
using Notification = VelnoVel.Core.Notification;
using FileAccess = System.IO.FileAccess;

namespace VelnoVel.Mobile.WorkManager
{
    /// <summary>
    /// Layer of abstraction between the view models and the operating system for viewing WorkOrder
    /// and Shared documents that are stored locally in a SQLite database. This abstraction shields the view models
    /// from details of SQLite and from the platform specific file systems.
    /// </summary>
    public class DocumentLauncher : IDocumentLauncher
    {
        /// <summary>
        /// Reference to the file viewer.
        /// </summary>
        private readonly ISupportedApplicationFileViewer _fileViewer;

        /// <summary>
        /// Reference to the supported appplications validator.
        /// </summary>
        private readonly ISupportedApplicationsValidator _launcherValidator;

        /// <summary>
        /// Reference to the app navigaton service.
        /// </summary>
        private readonly IAppNavigationService _navigationService;

        /// <summary>
        /// Reference to the notification service.
        /// </summary>
        private readonly INotificationService _notificationService;

        /// <summary>
        /// Reference to the offline repository facade that provides access to
        /// the document and file repositories.
        /// </summary>
        private readonly IOfflineStore _offlineStore;

        #region Constructors
        /// <summary>
        /// Initializes an instance of the <see cref="DocumentLauncher"/> class.
        /// </summary>
        /// <param name="offlineStore">Reference to the offline store.</param>
        /// <param name="appPermissions">Reference to the app permissions.</param>
        /// <param name="launcherValidator">Reference to the supported application launcher validator.</param>
        /// <param name="fileViewer">Reference to the supported aplication file viewer.</param>
        /// <param name="notificationService">Reference to the notification service.</param>
        /// <param name="navigationService">Reference to the app navigation service.</param>
        public DocumentLauncher(IOfflineStore offlineStore, IAppPermissions appPermissions, ISupportedApplicationsValidator launcherValidator, ISupportedApplicationFileViewer fileViewer, INotificationService notificationService, IAppNavigationService navigationService)
        {
            _offlineStore = offlineStore;
            AppPermissions = appPermissions;
            _launcherValidator = launcherValidator;
            _fileViewer = fileViewer;
            _notificationService = notificationService;
            _navigationService = navigationService;
        }
        #endregion

        #region IDocumentLauncher Members
        /// <summary>
        /// Gets the app permissions map.
        /// </summary>
        public IAppPermissions AppPermissions { get; }

        /// <summary>
        /// Creates a new launchable file in the file system from the specified document stream.
        /// Callers should delete the form after launching it.
        /// </summary>
        /// <param name="name">File name.</param>
        /// <param name="content">Input stream.</param>
        /// <param name="results">Notification results.</param>
        /// <returns>File.</returns>
        public async Task<IFile> CreateLaunchableFile(string name, Stream content, Notification results)
        {
            IFile theFile = null;
            if (await AppPermissions.AllowUseStorageAsync(results))
            {
                // Send details view progress
                Messenger.Publish(new DetailsProgressEvent(this, new DetailsProgressEventArgs(true)));

                // Create a dropFolder (Downloads/WorkManager on Android), make sure that it exists
                IFolder dropFolder = await CreateDropFolderAsync();
                // When the drop folder cannot be created, this returns null without adding any
                // message to the results. Callers treat null as "nothing to launch".
                if (dropFolder is not null)
                {
                    // ReplaceExisting overwrites a file with the same name, which can be a
                    // leftover copy whose deletion failed earlier.
                    theFile = await dropFolder.CreateFileAsync(name, CreationCollisionOption.ReplaceExisting);

                    // Save the temp file stream to file.
                    Stream output = await theFile.OpenAsync(FileAccess.ReadWrite);
                    await using (output)
                    {
                        // The content is streamed rather than loaded into memory, so large blobs
                        // are copied only once. It is flushed before the stream is disposed so
                        // that the viewer sees the complete file.
                        await content.CopyToAsync(output);
                        await output.FlushAsync();
                    }

                    Logger.Debug("DocumentLauncher: CreateLaunchableFile completd. Path=" + theFile.Path);
                }

                // Turn off details view progress
                Messenger.Publish(new DetailsProgressEvent(this, new DetailsProgressEventArgs(false)));
            }

            return theFile;
        }

        /// <summary>
        /// Launches a shared document in the system viewer for the file type.
        /// The viewer is asked to make it look readonly but this cannot be guaranteed.
        /// The document is exported to the file system to limit the number of times
        /// the full document contents are copied into memory.
        /// </summary>
        /// <param name="document">Document to build and launch.</param>
        /// <returns>Results.</returns>
        public async Task<Notification> LaunchSharedDocumentAsync(SharedDocument document)
        {
            Notification results = new Notification();
            if (await AppPermissions.AllowUseStorageAsync(results))
            {
                Logger.Debug("DocumentLauncher: LaunchSharedDocument started. Name=" + document.Name);

                // This is a local file that must be deleted straight after use, 
                // sorry, the OS has no works for a temp file input stream syndrome.
                IFile externalFile = await CreateLaunchableSharedDocumentAsync(document, results);
                // A shared document is deleted only when it was launched. If the copy succeeded
                // but the results turned invalid, the file is left in place.
                if (results.IsValid() && externalFile is not null)
                {
                    await LaunchSharedDocumentAsync(externalFile.Path, results);
                    // The copy is removed right after the viewer call returns. The viewer is
                    // opened read-only, so there is nothing to save back.
                    await DeleteFileAsync(externalFile, results);
                }
                Logger.Debug(string.Format("DocumentLauncher: LaunchSharedDocument completed. Name={0}, Results={1}", document.Name, results));
            }
            return results;
        }

        /// <summary>
        /// Launches a shared document in the system viewer for the file type.
        /// The viewer is asked to make it look readonly but this cannot be guaranteed.
        /// The document is exported to the file system to limit the number of times
        /// the full document contents are copied into memory.
        /// </summary>
        /// <param name="document">Document to build and launch.</param><param name="viewOnly">True to view, false to edit.</param>
        /// <returns>Results.</returns>
        public async Task<Notification> LaunchWorkOrderDocumentAsync(WorkOrderDocument document, bool viewOnly)
        {
            Notification results = new Notification();
            if (await AppPermissions.AllowUseStorageAsync(results))
            {
                Logger.Debug("DocumentLauncher: LaunchWorkOrderDocument started. Name=" + document.Name);

                // This is a local file that must be deleted straight after use, 
                // sorry, the OS has no respect for a temp file input stream syndrome.
                IFile externalFile = await CreateLaunchableWorkOrderDocumentAsync(document, results);
                IFileViewerResult viewerResult = null;
                if (results.IsValid() && externalFile is not null)
                {
                    viewerResult = await LaunchWorkOrderDocumentAsync(externalFile.Path, viewOnly, results);
                }

                // viewerResult stays null when no supported application is installed, or when the
                // picker did not succeed. Either case skips the save.
                if (results.IsValid() && viewerResult is not null)
                {
                    // This must run before the delete below, because the save reads the edited
                    // contents back from the exported file.
                    await SaveWorkOrderDocumentModificationsAsync(document, externalFile, viewerResult, results);
                    if (document.Classification == DocumentClassification.Attachment && viewerResult.Modified && externalFile.Path != viewerResult.Path)
                    {
                        externalFile = await Mxp.Platform.FileSystem.GetFileFromPathAsync(viewerResult.Path);
                    }
                }

                // Cleanup runs whenever a copy was made, even if launching or saving failed.
                // Otherwise a failed viewer call would leave the exported document in the drop
                // folder.
                if (externalFile is not null)
                {
                    // If an attachment was edited at another path, this is the copy at that other
                    // path, because the original was already deleted during the save. Otherwise it
                    // is the original export. Either way, only one file is left to delete.
                    await DeleteFileAsync(externalFile, results);
                }
                Logger.Debug(string.Format("DocumentLauncher: LaunchWorkOrderDocument completed. Name={0}, Results={1}", document.Name, results));
            }
            return results;
        }

        /// <summary>
        /// Launches a Temp file for viewing. The file is exported to the file system to limit the
        /// number of times the full file contents are copied into memory, sorry, the OS
        /// has no work for a temp file input stream syndrome.
        /// </summary>
        /// <param name="tempFileInfo">Temp file row for file to build and launch.</param>
        /// <returns>Results.</returns>
        public async Task<Notification> ViewTempFileAsync(TemporaryFileInfo tempFileInfo)
        {
            Notification results = new Notification();
            if (await AppPermissions.AllowUseStorageAsync(results))
            {
                Logger.Debug("DocumentLauncher: ViewTempFileAsync started. Name=" + tempFileInfo.FileNameAndExtension);

                // This is a local file that must be deleted straight after use, 
                // sorry, the OS has no respect for a temp file input stream syndrome.
                IFile externalFile = await CreateLaunchableTempFileAsync(tempFileInfo, results);
                if (results.IsValid() && externalFile is not null)
                {
                    // Temp files are always opened view-only, and any viewer result is discarded,
                    // so edits are never saved back.
                    await LaunchWorkOrderDocumentAsync(externalFile.Path, true, results);
                }

                if (externalFile is not null)
                {
                    await DeleteFileAsync(externalFile, results);
                }
                Logger.Debug(string.Format("DocumentLauncher: ViewTempFileAsync completed. Name={0}, Results={1}", tempFileInfo.FileNameAndExtension, results));
            }
            return results;
        }
        #endregion

        /// <summary>
        /// Creates the foler where the DocumentLauncher will place files to be opened in the host OS.
        /// The local files are serialized from the source blobs.
        /// </summary>
        /// <returns>IFolder.</returns>
        private async Task<IFolder> CreateDropFolderAsync()
        {
            IFolder dropFolder = null;
            // When external storage exposes no Downloads folder, a "downloads" folder in app-local
            // storage is used instead. OpenIfExists lets repeated calls reuse the same folder.
            IFolder downloads = Mxp.Platform.FileSystem.ExternalStorage.Downloads;
            if (downloads is null)
            {
                dropFolder = await Mxp.Platform.FileSystem.LocalStorage.CreateFolderAsync("downloads", CreationCollisionOption.OpenIfExists).ConfigureAwait(false);
            }
            else
            {
                dropFolder = await downloads.CreateFolderAsync("WorkManager", CreationCollisionOption.OpenIfExists);
            }
            return dropFolder;
        }

        /// <summary>
        /// Creates a Shared file system document file that can be launched by the operating system.
        /// </summary>
        /// <param name="document">Document to build and launch.</param>
        /// <param name="results">Results to report to the caller.</param>
        /// <returns>Shared document in the file system.</returns>
        private async Task<IFile> CreateLaunchableSharedDocumentAsync(SharedDocument document, Notification results)
        {
            IFile externalFile = null;

            using (DocumentContent content = await _offlineStore.Documents.FetchSharedDocumentContentAsync(document.UserProfileConnectionId, document.Id.Value, results))
            {
                if (results.IsValid())
                {
                    // Get the binary stream reference.
                    Stream input = await content.OpenAsync(FileAccess.Read);
                    await using (input)
                    {
                        // Create a file name for the new file.
                        string filename = string.Format("{0}_{1}{2}", Path.GetFileNameWithoutExtension(document.Name), SystemTime.Now().TimeOfDay.Ticks, Path.GetExtension(document.Name));
                        externalFile = await CreateLaunchableFile(filename, input, results);
                    }
                }
            }

            return externalFile;
        }

        /// <summary>
        /// Creates a Temp file system document file that can be launched by the operating system.
        /// </summary>
        /// <param name="tempFileInfo">Temp file to build and launch.</param>
        /// <param name="results">Results to report to the caller.</param>
        /// <returns>Temp file in the file system.</returns>
        private async Task<IFile> CreateLaunchableTempFileAsync(TemporaryFileInfo tempFileInfo, Notification results)
        {
            IFile externalFile = null;

            // With a missing name or id, this returns null and adds no message. The caller then
            // only skips launching.
            if (tempFileInfo.FileNameAndExtension != null && tempFileInfo.TempFileId.HasValue)
            {
                // This applies the same separator rule as for work order documents, because the
                // name becomes part of the file path in the drop folder.
                if (tempFileInfo.FileNameAndExtension.Contains("/") || tempFileInfo.FileNameAndExtension.Contains("\\"))
                {
                    results.Add(new NotificationItem(string.Format(CultureInfo.InvariantCulture, AppResources.FileNameInvalidCharacters, "/\\")));
                }
                else
                {
                    using (DocumentContent content = 
                        await IoC.Resolve<IFileRepository>().OpenTempPhotoFileAsync(tempFileInfo.UserProfileConnectionId, FileLocation.Temp, tempFileInfo.FileNameAndExtension, results))
                    {
                        if (results.IsValid())
                        {
                            // Get the binary stream reference.
                            Stream input = await content.OpenAsync(FileAccess.Read);
                            await using (input)
                            {
                                // Create a file name for the new file.
                                string filename = string.Format("{0}_{1}{2}", Path.GetFileNameWithoutExtension(tempFileInfo.FileNameAndExtension), SystemTime.Now().TimeOfDay.Ticks, Path.GetExtension(tempFileInfo.FileNameAndExtension));
                                externalFile = await CreateLaunchableFile(filename, input, results);
                            }
                        }
                    }
                }
            }

            return externalFile;
        }

        /// <summary>
        /// Creates a WorkOrder file system document file that can be launched by the operating system.
        /// </summary>
        /// <param name="document">Document to build and launch.</param>
        /// <param name="results">Results to report to the caller.</param>
        /// <returns>Temp file in the file system.</returns>
        private async Task<IFile> CreateLaunchableWorkOrderDocumentAsync(WorkOrderDocument document, Notification results)
        {
            IFile externalFile = null;

            // A null results is tolerated here, but the method then returns null and only logs a
            // warning. The caller gets no notification items in that case.
            if (document?.Name != null && document.Id is not null && results is not null)
            {
                // A name containing a slash or backslash would place the export outside the drop
                // folder, so it is rejected before any content is fetched.
                if (document.Name.Contains("/") || document.Name.Contains("\\"))
                {
                    results.Add(new NotificationItem(string.Format(CultureInfo.InvariantCulture, AppResources.FileNameInvalidCharacters, "/\\")));
                }
                else
                {
                    using (DocumentContent content = await _offlineStore.Documents.FetchWorkOrderDocumentContentAsync(document.Id.Value, results))
                    {
                        if (results.IsValid() && content is not null)
                        {
                            // Get the binary stream reference.
                            Stream input = await content.OpenAsync(FileAccess.Read);
                            if (input is not null)
                            {
                                await using (input)
                                {
                                    // Create a file name for the new file.
                                    string filename = string.Format(CultureInfo.InvariantCulture, "{0}_{1}{2}", Path.GetFileNameWithoutExtension(document.Name), SystemTime.Now().TimeOfDay.Ticks.ToString(CultureInfo.InvariantCulture), Path.GetExtension(document.Name));
                                    externalFile = await CreateLaunchableFile(filename, input, results);
                                }
                            }
                            else
                            {
                                Logger.Warn(string.Format(CultureInfo.InvariantCulture, "Could not retrieve input from\n                                            content.OpenAsync(FileAccess.Read) in CreateLaunchableWorkOrderDocumentAsync.\n                                            document Id = {0} Document Name  = {1}", document.Id, document.Name));
                            }
                        }
                        else
                        {
                            Logger.Warn(string.Format(CultureInfo.InvariantCulture, "Could not retrieve content from\n                                            _offlineStore.Documents.FetchWorkOrderDocumentContentAsync in CreateLaunchableWorkOrderDocumentAsync.\n                                            content was null = {0} results = {1}", content is null, results.ToString("\r\n")));
                        }
                    }
                }
            }
            else
            {
                Logger.Warn(string.Format(CultureInfo.InvariantCulture, "Could not Create Launchable WorkOrder Document\n                                            in CreateLaunchableWorkOrderDocumentAsync. document was null = {0}\n                                            document?.Name was null = {1} document?.Id was null = {2} results was null = {3}", document is null, document?.Name is null, document?.Id is null, results is null));
            }

            // The launch state is recorded only when a file was actually exported. document.Id is
            // non-null here, because externalFile can only be set inside the null-checked branch.
            if (externalFile != null)
            {
                Notification launchStateResults = results;
                // launchStateResults refers to the same object as results, so any save messages
                // are added to the caller's results.
                launchStateResults.AddRange(await _offlineStore.Documents.SaveWorkOrderDocumentLaunchStateAsync(new WorkOrderDocumentLaunchState() { DocumentId = document.Id.Value }));
            }

            return externalFile;
        }

        /// <summary>
        /// Deletes the specified file that must be deleted straight after use, 
        /// sorry, the OS has no clue to work with temp files vs the real deal.
        /// </summary>
        /// <param name="file">Temp file to delete.</param>
        /// <param name="results">Results to report to the caller.</param>
        /// <returns>Task.</returns>
        private async Task DeleteFileAsync(IFile file, Notification results)
        {
            try
            {
                await file.DeleteAsync();
            }
            catch (Exception e)
            {
                // A failed delete is reported as a warning rather than thrown, so cleanup never
                // aborts the launch flow. The file may then remain in the drop folder.
                results.Add(new NotificationItem(AppResources.DeleteFileFailed + " " + file.Path, SeverityType.Warning));
                Logger.Warn(e, "DocumentLauncher: Document could not be deleted " + file.Path);
            }
        }

        /// <summary>
        /// Launches the shared file in the host file system and OS that can and should
        /// clean it up later.
        /// </summary>
        /// <param name="filePath">Path of the shared file.</param>
        /// <param name="results">Results to report to the caller.</param>
        /// <returns>Task.</returns>
        private async Task LaunchSharedDocumentAsync(string filePath, Notification results)
        {
            IFilePickerResult pickerResult = await Mxp.Device.FilePicker().PickFileFromDeviceAsync(filePath);
            // When the picker does not succeed, the failure is silently ignored, and no message is
            // added to the results.
            if (pickerResult.TaskResult == DeviceTaskResult.Success)
            {
                // May return success, cancelled, error, or notsupported
                IFileViewerResult viewResult = await _fileViewer.OpenFileAsync(pickerResult, true);
                // A cancelled viewer is treated as a user choice and is not reported as an error.
                if (viewResult.TaskResult != DeviceTaskResult.Cancelled)
                {
                    if (!viewResult.ResultReasons.IsValid())
                    {
                        results.Add(new NotificationItem(viewResult.ResultReasons.ToString()));
                    }
                }
            }
        }

        /// <summary>
        /// Launches the shared file in the host file system and OS that can and should
        /// clean it up later.
        /// </summary>
        /// <param name="filePath">Path of the work order file.</param>
        /// <param name="viewOnly">True to view, false to edit.</param>
        /// <param name="results">Results to report to the caller.</param>
        /// <returns>The viewer result.</returns>
        private async Task<IFileViewerResult> LaunchWorkOrderDocumentAsync(string filePath, bool viewOnly, Notification results)
        {
            IFilePickerResult pickerResult = await Mxp.Device.FilePicker().PickFileFromDeviceAsync(filePath);
            IFileViewerResult viewerResult = null;

            // Validation runs before the picker result is checked, so the missing-application help
            // is shown even when picking failed.
            SupportedApplicationsValidatorResults validatorResults = _launcherValidator.Validate(pickerResult, viewOnly);
            if (validatorResults.HasInstalledApplication)
            {
                if(pickerResult.TaskResult == DeviceTaskResult.Success)
                {
                    if (viewOnly)
                    {
                        // May return success, cancelled, error, or notsupported
                        viewerResult = await _fileViewer.OpenFileAsync(pickerResult, true);
                    }
                    else
                    {
                        // May return success, cancelled, error, or notsupported
                        viewerResult = await _fileViewer.OpenFileAsync(pickerResult, validatorResults.SupportedApplications?.FirstOrDefault());
                    }

                    if (viewerResult.TaskResult != DeviceTaskResult.Cancelled)
                    {
                        if (!viewerResult.ResultReasons.IsValid())
                        {
                            results.Add(new NotificationItem(viewerResult.ResultReasons.ToString()));
                        }
                    }
                }
            }
            else
            {
                // This call is not awaited, so the toast and the help page navigation are not
                // ordered relative to each other or to the return.
                _notificationService.ShowToastAsync(new ToastNotification(AppResources.SupportedApplicationsNotFound));
                _navigationService.ShowHelpPage(HelpPage.SupportedApplications, HelpPageMode.GeneralUse);
            }
 
            return viewerResult;
        }

        /// <summary>
        /// Copies the modifed file contents back into the database and adds any
        /// messages generated to the given results.
        /// </summary>
        /// <param name="document">Document to update.</param>
        /// <param name="externalFile">External file being edited.</param>
        /// <param name="viewerResult">Result data.</param>
        /// <param name="results">Results to report to the caller.</param>
        /// <returns></returns>
        private async Task SaveWorkOrderDocumentModificationsAsync(WorkOrderDocument document, IFile externalFile, IFileViewerResult viewerResult, Notification results)
        {
            // Only attachments are written back, and only when the viewer reports a modification.
            // Other classifications stay unchanged even if they were edited.
            if (document.Classification == DocumentClassification.Attachment && viewerResult.Modified)
            {
                // Send file saving progress
                Messenger.Publish(new DetailsProgressEvent(this, new DetailsProgressEventArgs(true)));

                // it is not required to the file anymore. detele the temporary file and get the updated file from the file system
                // it is necessary for android.
                if (externalFile.Path != viewerResult.Path)
                {
                    // When the viewer saved to a different path, the original copy is deleted here
                    // and the edited file at the viewer's path is read instead. Deleting the first
                    // copy now keeps two files from being left behind.
                    await DeleteFileAsync(externalFile, results);
                    // Can return null if the viewer path cannot be resolved. In that case the null
                    // check below skips the save, and no error is added to the results.
                    externalFile = await Mxp.Platform.FileSystem.GetFileFromPathAsync(viewerResult.Path);
                }

                if (externalFile is not null)
                {
                    Logger.Debug("DocumentLauncher: WorkOrder attachment modified. Saving changes from " + externalFile.Path);

                    Stream modifiedStream = await externalFile.OpenAsync(System.IO.FileAccess.Read);
                    await using (modifiedStream)
                    {

                        Notification addResults = results;
                        // Save messages are appended to the caller's results through addResults,
                        // which is the same object.
                        Notification saveResults = await _offlineStore.Documents.SaveWorkOrderDocumentContentAsync(document, modifiedStream, false, true);
                        addResults.AddRange(saveResults);
                    }
                }

                // Turn off progress
                Messenger.Publish(new DetailsProgressEvent(this, new DetailsProgressEventArgs(false)));
            }
        }
    }
}
