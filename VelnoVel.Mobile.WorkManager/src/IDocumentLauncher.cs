/*
 * Declares launching of shared documents, work-order documents and temporary files, each reporting
 * its outcome as a Notification; CreateLaunchableFile instead returns an IFile and takes a
 * Notification argument.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.WorkManager.Models;
using System.IO;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager
{
    public interface IDocumentLauncher
    {
        Task<Notification> LaunchSharedDocumentAsync(SharedDocument document);

        Task<Notification> LaunchWorkOrderDocumentAsync(WorkOrderDocument document, bool viewOnly);

        Task<IFile> CreateLaunchableFile(string name, Stream content, Notification results);

        Task<Notification> ViewTempFileAsync(TemporaryFileInfo tempFileInfo);
    }
}
