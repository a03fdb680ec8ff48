/*
 * Implements file picking on Android either by wrapping an existing local path or by launching a
 * get-content intent through the current activity and awaiting its result. Both ways hand the
 * resulting Uri to ResolveFileUriMetadataAsync to build a FilePickerResult, and a cancelled task
 * is mapped to CancelTask. The activity from the activity monitor must implement
 * IMxpStartActivityForResult.
 */
namespace VelnoVel.Mobile.Core.Device
{
    using System;
    using System.Threading.Tasks;
    using Android.Content;
    using Android.Webkit;
    using static VelnoVel.Mobile.Core.Mxp;
    using Java.IO;
    using Android.OS;
    using Android.Net;
    using VelnoVel.Core;
    using VelnoVel.Mobile.Core.Resources;
    using VelnoVel.Mobile.Core.Tasks;

    /// <inheritdoc/>
    public class FilePicker : IFilePickerTask
    {
        /// <summary>
        /// Request code sent with the intent so the activity can pair the returned result with this
        /// request.
        /// </summary>
        private const int PickFileRequestCode = 1000;

        private readonly IMxpActivityMonitor _activityMonitor;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:VelnoVel.Mobile.Core.Device.FilePicker"/> class.
        /// </summary>
        /// <param name="activityMonitor">Activity monitor.</param>
        public FilePicker(IMxpActivityMonitor activityMonitor)
        {
            Check.ArgumentNotNull(activityMonitor, nameof(activityMonitor));

            _activityMonitor = activityMonitor;
        }

        public async Task<IFilePickerResult> PickFileFromDeviceAsync(string path)
        {
            Check.ArgumentNotNullOrEmptyString(path, "path");

            Logger.Debug("Mxp: PickFileFromDevice started. Path=" + path);
            var taskResult = new FilePickerResult();
            try
            {
                var javaFile = new Java.IO.File(path);
                // A path that does not exist returns the fresh result, marked neither cancelled
                // nor failed.
                if (javaFile.Exists())
                {
					// Uri.FromFile gives a file scheme, so metadata resolution takes the
					// non-content branch.
					taskResult = await Android.Net.Uri.FromFile(javaFile).ResolveFileUriMetadataAsync();
					Logger.Debug($"Mxp: PickFileFromDevice completed. Path={taskResult.FileUri}");
				}
			}
			catch (System.OperationCanceledException)
            {
                // taskResult is replaced only after a successful await, so a cancellation here
                // marks the empty result.
                taskResult.CancelTask(CoreResources.DeviceTaskOperationCancelled);
                Logger.Debug("Mxp: PickFileFromDevice System.Threading.Task cancelled");
            }
			return taskResult;
		}

		/// <inheritdoc/>
		public async Task<IFilePickerResult> PickFileFromProviderAsync(string mimeType = null)
        {
            var taskResult = new FilePickerResult();

            try
            {
                var intent = new Intent(Intent.ActionGetContent);
                var type = mimeType ?? "*/*";
                intent.SetType(type);

                Logger.Debug("Mxp: PickFileFromProvider started. MimeType=" + mimeType);

                // The openable category limits choices to content that can be opened as a stream.
                intent.AddCategory(Intent.CategoryOpenable);

                // The cast throws if the current activity does not implement
                // IMxpStartActivityForResult; that exception is not caught here.
                var result = await ((IMxpStartActivityForResult)_activityMonitor.Activity)
                    .StartActivityForResultAsync(intent, PickFileRequestCode);
                // An Ok result with a null intent is not Canceled, so it falls through to the
                // failure branch below.
                if (result.Result == Android.App.Result.Ok && result.Intent != null)
                {
                    taskResult = await result.Intent.Data.ResolveFileUriMetadataAsync();
					Logger.Debug($"Mxp: PickFileFromProvider completed. User picked {taskResult.FileUri}");
				}
                else if (result.Result == Android.App.Result.Canceled)
                {
                    taskResult.CancelTask(CoreResources.DeviceTaskOperationCancelled);
                    Logger.Debug("Mxp: PickFileFromProvider user cancelled operation");
                }
                else
                {
                    // Any other result code, including Ok without data, marks the task as failed.
                    taskResult.FailTask(CoreResources.DeviceTaskOperationFailed);
                    Logger.Debug($"Mxp: PickFileFromProvider failed. Reasons={taskResult.ResultReasons}");
                }
            }
            catch (System.OperationCanceledException)
            {
                taskResult.CancelTask(CoreResources.DeviceTaskOperationCancelled);
                Logger.Debug("Mxp: PickFileFromProvider System.Threading.Task was cancelled");
            }

            return taskResult;
        }
    }
}
