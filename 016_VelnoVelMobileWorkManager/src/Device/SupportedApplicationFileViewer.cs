using System;
using System.Threading.Tasks;
using Android.Content;
using AndroidX.Core.Content;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Device;
using VelnoVel.Mobile.Core.Resources;
using VelnoVel.Mobile.Core.Tasks;
using VelnoVel.Mobile.WorkManager.Validators;
using static VelnoVel.Mobile.Core.Mxp;

using Application = Android.App.Application;
using Result = Android.App.Result;

namespace VelnoVel.Mobile.WorkManager.Device
{
    /// <summary>
    /// File viewer that can also open a file in one chosen application.
    /// </summary>
    public class SupportedApplicationFileViewer : FileViewer, ISupportedApplicationFileViewer
    {
        public SupportedApplicationFileViewer(IMxpActivityMonitor activityMonitor) : base(activityMonitor)
        {
        }

        /// <summary>
        /// Opens the picked file in the given application's package, for viewing or editing as the application is
        /// listed; without an application the file is opened for editing in whichever app takes it. Modified and the
        /// task result are reported as for any opened file.
        /// </summary>
        public async Task<IFileViewerResult> OpenFileAsync(IFilePickerResult file, SupportedApplication openWithApplication)
        {
            if (openWithApplication == null)
            {
                return await OpenFileAsync(file, false);
            }

            Check.ArgumentNotNull(file, nameof(file));

            var originalFile = (FilePickerResult)file;

            Logger.Info("Mxp: OpenFile started. Path={0}, Package={1}", originalFile.FileUri, openWithApplication.PackageName);

            var taskResult = new FileViewerResult();
            try
            {
                var activity = ActivityMonitor.Activity;

                var uri = originalFile.FileUri;
                if (uri.Scheme != "content")
                    uri = FileProvider.GetUriForFile(Application.Context, Application.Context.PackageName + ".fileprovider", new Java.IO.File(originalFile.FileUri.Path));

                var intent = new Intent(openWithApplication.ViewOnly ? Intent.ActionView : Intent.ActionEdit);
                intent.SetDataAndType(uri, originalFile.MimeType);
                intent.SetFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);
                intent.SetPackage(openWithApplication.PackageName);

                if (intent.ResolveActivity(activity.PackageManager) == null)
                {
                    Logger.Info("Mxp: OpenFile found the application {0} not installed", openWithApplication.PackageName);
                    taskResult.FailTask(CoreResources.DeviceTaskOperationNoApplicationsAvailable);
                    return taskResult;
                }

                var activityResult = await ((IMxpStartActivityForResult)activity).StartActivityForResultAsync(intent, OpenFileRequestCode);

                if (activityResult?.Intent?.Data != null)
                {
                    TryOverwriteOriginalFile(originalFile, activityResult.Intent.Data);
                }
                else
                {
                    // The application may have written the original in place; it gets time to finish.
                    await Task.Delay(2000);
                }

                var oldSize = originalFile.Size;

                await originalFile.ResolveFileMetadataAsync();

                taskResult.FileUri = originalFile.FileUri;
                taskResult.Modified = oldSize != originalFile.Size;

                if (activityResult.Result != Result.Ok)
                {
                    if (activityResult.Result == Result.Canceled)
                        taskResult.CancelTask(CoreResources.DeviceTaskOperationCancelled);
                    else
                        taskResult.FailTask(CoreResources.DeviceTaskOperationFailed);
                }

                Logger.Info($"Mxp: OpenFile completed. Result={activityResult.Result}, Modified={taskResult.Modified}");
            }
            catch (OperationCanceledException)
            {
                taskResult.CancelTask(CoreResources.DeviceTaskOperationCancelled);
            }

            return taskResult;
        }
    }
}
