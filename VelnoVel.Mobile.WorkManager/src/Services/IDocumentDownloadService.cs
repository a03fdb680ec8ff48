/*
 * Declares one async download of a document file that returns an IFile. It takes a cancellation
 * token, a reporter for byte progress, a Notification for results, and an operation context over
 * WorkManagerContext.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.WorkManager.Models;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Services
{
    public interface IDocumentDownloadService
    {
        Task<IFile> DownloadDocumentFileAsync(DownloadDocumentRequest document, CancellationToken cancellationToken, IProgress<BytesProgress> progress, Notification results, IOperationContext<WorkManagerContext> context);
    }
}
