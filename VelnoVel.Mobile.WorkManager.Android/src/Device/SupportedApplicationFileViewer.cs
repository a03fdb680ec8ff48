using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Device;
using VelnoVel.Mobile.Core.Tasks;
using VelnoVel.Mobile.WorkManager.Validators;

using Uri = Android.Net.Uri;

namespace VelnoVel.Mobile.WorkManager.Device
{
    /// <summary>
    /// File viewer that can also open a file in one chosen application.
    /// </summary>
    public class SupportedApplicationFileViewer : FileViewer, ISupportedApplicationFileViewer
    {
        // The application the current open call asked for; it flows with that call only.
        private readonly AsyncLocal<SupportedApplication> _openWithApplication = new AsyncLocal<SupportedApplication>();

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
            _openWithApplication.Value = openWithApplication;
            return await OpenFileAsync(file, openWithApplication?.ViewOnly ?? false);
        }

        protected override Intent ResolveOpenFileIntent(Uri uri, string mimeType, bool viewOnly)
        {
            var openWithApplication = _openWithApplication.Value;
            if (openWithApplication == null)
            {
                return base.ResolveOpenFileIntent(uri, mimeType, viewOnly);
            }

            var intent = new Intent(viewOnly ? Intent.ActionView : Intent.ActionEdit);
            intent.SetDataAndType(uri, mimeType);
            intent.SetFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);
            intent.SetPackage(openWithApplication.PackageName);

            // An application that is not installed takes nothing: the open fails as with no application at all.
            return intent.CanResolveActivity(ActivityMonitor.Activity) ? intent : null;
        }
    }
}
