/*
 * Resolves the attachment link for the context's server, fills in the record and file ids, sends
 * the request with the context's token type and access token, and streams the body into a local
 * file. The file is created before any network call, so it exists whatever the outcome. A failed
 * status adds one message to the caller's Notification instead of throwing. Progress goes through
 * one BytesProgress object, which is reported again after each chunk.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Core.Net.Http;
using VelnoVel.Core.Net.Http.Formatting;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.Plugins.Auth;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.WebApi;

namespace VelnoVel.Mobile.WorkManager.Services
{
    /// <summary>
    /// Downloads the file of a document link from the server's record files into local
    /// "downloads" storage, reporting progress as it streams. A 404 gives the "not found" message,
    /// any other failure the general one; the created file is returned either way.
    /// </summary>
    public class RecordFileService : IRecordFileService
    {
        /// <summary>
        /// Buffer size for each read. A 100,000-byte body takes at least four reads: three of
        /// 32,768 bytes and one of 1,696.
        /// </summary>
        private const int ChunkSize = 32768;

        private readonly IAppHypermedia _hypermedia;
        private readonly IWebApiFactory _webApi;

        public RecordFileService(IWebApiFactory webApi, IAppHypermedia hypermedia)
        {
            Check.ArgumentNotNull(webApi, nameof(webApi));
            Check.ArgumentNotNull(hypermedia, nameof(hypermedia));

            _webApi = webApi;
            _hypermedia = hypermedia;
        }

        public async Task<IFile> DownloadDocumentFileAsync(
            DownloadDocumentRequest document,
            CancellationToken cancellationToken,
            IProgress<BytesProgress> progress,
            Notification results,
            IOperationContext<WorkManagerContext> context)
        {
            Mxp.Logger.Debug("Fetch Record File: {0}", document.FileName);
            var file = await Mxp.Platform.FileSystem.CreateLocalStorageFileAsync(document.FileName, "downloads");

            // The link template comes from the hypermedia for the server named in the context;
            // recordId and fileId fill its URL segments.
            var link = await _hypermedia.FetchDocumentAttachmentLink(context.Data.ServerUrl, context.Data.ServerConnectionName);
            var request = RequestBuilder.CreateFor(link)
                .AddUrlSegment("recordId", document.RecordId)
                .AddUrlSegment("fileId", document.FileId)
                .BuildHttpRequest();
            request.AddOrUpdateAuthHeader(context.Data.AuthTokenType, context.Data.AuthAccessToken);

            using (var httpClient = _webApi.CreateStandardHttpClient(new Uri(context.Data.ServerUrl)))
            {
                // ResponseHeadersRead returns as soon as the headers arrive, so the body is read
                // as a stream below instead of being buffered whole.
                var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);

                if (response.IsSuccessStatusCode)
                {
                    // The total size is taken from the Content-Disposition size when the server
                    // sends one, otherwise from Content-Length; with neither it is null. It is
                    // reported once before the first chunk.
                    var downloadProgress = new BytesProgress(response.Content.Headers.ContentDisposition?.Size ?? response.Content.Headers.ContentLength);
                    progress?.Report(downloadProgress);

                    await using (var destination = await file.OpenAsync(FileAccess.ReadWrite, cancellationToken))
                    await using (var source = await response.Content.ReadAsStreamAsync(cancellationToken))
                    {
                        var buffer = new byte[ChunkSize];
                        int read;
                        // Cancellation is checked before each read and is also passed to the read
                        // and the write. A read that returns 0 marks the end of the body. Only the
                        // bytes actually read are written and counted, since a read may fill less
                        // than the buffer.
                        while (!cancellationToken.IsCancellationRequested &&
                               (read = await source.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) > 0)
                        {
                            await destination.WriteAsync(buffer, 0, read, cancellationToken);
                            downloadProgress.CompletedBytes += read;
                            progress?.Report(downloadProgress);
                        }
                    }
                }
                else
                {
                    Mxp.Logger.Error($"RecordFileService: Error downloading record file - http Response Code: {response.ReasonPhrase}");

                    results.Add(new NotificationItem(response.StatusCode == System.Net.HttpStatusCode.NotFound
                        ? AppResources.MessageDownloadNotFound
                        : AppResources.MessageDownloadGeneralError));
                }
            }

            return file;
        }
    }
}
