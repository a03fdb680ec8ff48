/*
 * Extends IFileViewerTask with an asynchronous call that opens a picked file in a chosen supported
 * application and returns the viewer result.
 */
using VelnoVel.Mobile.Core.Device;
using VelnoVel.Mobile.WorkManager.Validators;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager
{
    public interface ISupportedApplicationFileViewer : IFileViewerTask
    {
        Task<IFileViewerResult> OpenFileAsync(IFilePickerResult file, SupportedApplication openWithApplication);
    }
}
