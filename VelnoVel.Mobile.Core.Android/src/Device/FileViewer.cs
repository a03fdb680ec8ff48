/*
 * Opens a picked file in another installed app for viewing or editing and reports whether the file
 * changed. OpenFileAsync turns the file's URI into a content URI and asks ResolveOpenFileIntent
 * for an intent some app can handle. It then awaits that app's result through the current
 * activity. If the app returns a document, TryOverwriteOriginalFile may copy it over the original,
 * then the metadata is re-read and a size change sets Modified.
 */
using System;
using System.Threading.Tasks;

using Android.Content;
using Android.Net;
using Android.OS;

using AndroidX.Core.Content;

using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.Core.Resources;
using VelnoVel.Mobile.Core.Tasks;

using Application = Android.App.Application;
using Result = Android.App.Result;
using Uri = Android.Net.Uri;
using File = Java.IO.File;
using FileInputStream = Java.IO.FileInputStream;
using FileOutputStream = Java.IO.FileOutputStream;
using FileNotFoundException = Java.IO.FileNotFoundException;

namespace VelnoVel.Mobile.Core.Device
{
    /// <summary>
    /// FileViewer Task.
    /// </summary>
    /// <seealso cref="IFileViewerTask" />
    public class FileViewer : IFileViewerTask
    {
        protected const int OpenFileRequestCode = 1001;
        protected IMxpActivityMonitor ActivityMonitor { get; }

        public FileViewer(IMxpActivityMonitor activityMonitor)
        {
            Check.ArgumentNotNull(activityMonitor,nameof(activityMonitor));

            ActivityMonitor = activityMonitor;
        }

        public virtual async Task<IFileViewerResult> OpenFileAsync(IFilePickerResult file, bool viewOnly = true)
        {
            Check.ArgumentNotNull(file,nameof(file));
			
            // The cast requires the concrete FilePickerResult; any other IFilePickerResult
            // implementation throws InvalidCastException here.
            var originalFile = (FilePickerResult)file;

            Logger.Info("Mxp: OpenFile started. Path={0}, ViewOnly={1}", originalFile.FileUri, viewOnly);

            var taskResult = new FileViewerResult();
            try
            {
                var activity = ActivityMonitor.Activity;

                var uri = originalFile.FileUri;;
                // Non-content URIs such as plain file paths are rewrapped through the app's
                // FileProvider, whose authority is the package name plus ".fileprovider", so the
                // other app can be granted access.
                if (uri.Scheme != "content")
                    uri = FileProvider.GetUriForFile(Application.Context, Application.Context.PackageName + ".fileprovider", new File(originalFile.FileUri.Path));

                var intent = ResolveOpenFileIntent(uri, originalFile.MimeType, viewOnly);
                if (intent != null)
                {
                    // The current activity must implement IMxpStartActivityForResult or this cast
                    // throws.
                    var activityResult = await ((IMxpStartActivityForResult)activity).StartActivityForResultAsync(intent, OpenFileRequestCode);

                    if (activityResult?.Intent?.Data != null)
                    {
                        Logger.Debug("Mxp: OpenFile app returned with Intent.Data. Inspecting new file...");

                        TryOverwriteOriginalFile(originalFile, activityResult.Intent.Data);
                    }
                    else
                    {
                        Logger.Debug("Mxp: OpenFile app returned with NO Intent.Data. Inspecting original file...");

                        await Task.Delay(2000);
                    }

                    // Modified compares Size before and after ResolveFileMetadataAsync, so an edit
                    // keeping the byte count (2048 before, 2048 after) reports false.
                    var oldSize = originalFile.Size;

                    await originalFile.ResolveFileMetadataAsync();

                    taskResult.FileUri = originalFile.FileUri;
                    taskResult.Modified = oldSize != originalFile.Size;

                    // Ok leaves the task successful, Canceled marks it cancelled and any other
                    // code marks it failed; FileUri and Modified are set in every case.
                    if (activityResult.Result != Result.Ok)
                    {
                        if (activityResult.Result == Result.Canceled)
                            taskResult.CancelTask(CoreResources.DeviceTaskOperationCancelled);
                        else
                            taskResult.FailTask(CoreResources.DeviceTaskOperationFailed);
                    }

                    Logger.Info($"Mxp: OpenFile completed. Result={activityResult.Result}, Modified={taskResult.Modified}");
                }
                else
                {
                    Logger.Info("Mxp: OpenFile found no applications installed capable of handling the intent");
                    taskResult.FailTask(CoreResources.DeviceTaskOperationNoApplicationsAvailable);
                }
            }
            catch (OperationCanceledException)
            {
                // Only OperationCanceledException is caught; other exceptions from the launch or
                // copy propagate to the caller.
                taskResult.CancelTask(CoreResources.DeviceTaskOperationCancelled);
                Logger.Debug("Mxp: OpenFile System.Threading.Task was cancelled during operation");
            }

            return taskResult;
        }

        private Intent CreateIntent(string action, ActivityFlags flags, Uri uri, string mimeType)
        {
            var intent = new Intent(action);
            intent.SetDataAndType(uri, mimeType);
            intent.SetFlags(flags);
            return intent;
        }

        /// <summary>
        /// Builds both a view and an edit intent but checks only the one matching viewOnly,
        /// returning null when no activity can handle it. Both carry read and write URI grants.
        /// </summary>
        protected virtual Intent ResolveOpenFileIntent(Uri uri, string mimeType, bool viewOnly)
        {
            var viewFileIntent = CreateIntent(Intent.ActionView, ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission, uri, mimeType);
            var editFileIntent = CreateIntent(Intent.ActionEdit, ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission, uri, mimeType);

            Intent resolvedIntent = null;
            if (viewOnly)
            {
                if (viewFileIntent.CanResolveActivity(ActivityMonitor.Activity))
                    resolvedIntent = viewFileIntent;
            }
            else
            {
                if (editFileIntent.CanResolveActivity(ActivityMonitor.Activity))
                    resolvedIntent = editFileIntent;
            }

            return resolvedIntent;
        }

        /// <summary>
        /// Copies the returned document over the original path only when its size differs from the
        /// recorded Size. A missing returned document is logged and ignored, while other I/O errors
        /// propagate.
        /// </summary>
        protected void TryOverwriteOriginalFile(FilePickerResult originalFile, Uri newFile)
        {
            try
            {
                using (var pfd = Application.Context.ContentResolver.OpenFileDescriptor(newFile, "r"))
                {
                    if (pfd.StatSize != originalFile.Size)
                    {
                        Logger.Debug($"Mxp: OpenFile. Intent.Data file size [{pfd.StatSize}] different to original file [{originalFile.Size}]. Overwriting original file...");

                        using (var inputStream = new FileInputStream(pfd.FileDescriptor))
                        using (var outputStream = new FileOutputStream(new File(originalFile.FileUri.Path)))
                        {
                            var inChannel = inputStream.Channel;
                            var outChannel = outputStream.Channel;
                            // Transfers from offset 0 for the full source size into the output
                            // file, which FileOutputStream has truncated.
                            inChannel.TransferTo(0, inChannel.Size(), outChannel);
                        }
                    }
                    else
                    {
                        Logger.Debug("Mxp: OpenFile. Intent.Data file size same as original file. Nothing left to do");
                    }
                }
            }
            catch (FileNotFoundException e)
            {
                Logger.Warn(e, "Mxp: OpenFile: Intent.Data file could not be found");
            }
        }
    }
}
