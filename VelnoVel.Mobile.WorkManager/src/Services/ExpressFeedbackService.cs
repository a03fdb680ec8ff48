using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using VelnoVel.Core;
using VelnoVel.Core.Net.Http;
using VelnoVel.Core.Net.Http.Formatting;
using VelnoVel.Core.Net.Http.Hypermedia;
using VelnoVel.Mobile.Core;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.Plugins.Auth;
using VelnoVel.Mobile.Plugins.Network.Http;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Dto;
using VelnoVel.Mobile.WorkManager.Features;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.WebApi;
using RestSharp.Portable;

namespace VelnoVel.Mobile.WorkManager.Services
{
    /// <summary>
    /// Talks to the maintenance server for one operation at a time. Each call builds its own REST
    /// or HTTP client from the context's server URL and auth token, and disposes it before
    /// returning. Most methods report failures by adding items to a Notification rather than by
    /// throwing.
    /// </summary>
    public class ExpressFeedbackService : IExpressFeedbackService, IDocumentDownloadService
    {
        private readonly IAppHypermedia _hypermedia;
        private readonly IWebApiFactory _webApi;

        /// <summary>
        /// File uploads get a one-hour client timeout, because large attachments over slow field
        /// networks would outlast the standard client's default.
        /// </summary>
        private readonly TimeSpan _fileUploadTimeout = TimeSpan.FromHours(1);

        /// <summary>
        /// Both dependencies are checked here, so every other method can use them without its own
        /// null check.
        /// </summary>
        public ExpressFeedbackService(
            IWebApiFactory webApi,
            IAppHypermedia hypermedia)
        {
            Check.ArgumentNotNull(webApi, nameof(webApi));
            Check.ArgumentNotNull(hypermedia, nameof(hypermedia));
            _webApi = webApi;
            _hypermedia = hypermedia;
        }

        /// <summary>
        /// Downloads a work order attachment into local "downloads" storage and returns that file.
        /// On a non-success status it still returns the created file, and the reason is added to
        /// results. A 404 maps to a distinct "not found" message so the user can tell a missing
        /// document from a general failure.
        /// </summary>
        public async Task<IFile> DownloadDocumentFileAsync(
            DownloadDocumentRequest document,
            CancellationToken cancellationToken,
            IProgress<BytesProgress> progress,
            Notification results,
            IOperationContext<WorkManagerContext> context)
        {
            // Note: variables results, fields must be referenced using "this." syntax.

            Logger.Debug("Fetch Work Order Attachment: {0}", document.FileName);
            // The local file is created before the request is sent, so a file handle exists even
            // when the server later refuses the download.
            var myFile = await Mxp.Platform.FileSystem.CreateLocalStorageFileAsync(document.FileName, "downloads");

            // Obtain the hyperlink data.
            var link = await this._hypermedia.FetchWorkOrderAttachmentLink(context.Data.ServerUrl, context.Data.ServerConnectionName);

            // region - Pass on the request (value) to the http request builder.

            var request = RequestBuilder.CreateFor(link)
                .AddUrlSegment("recordId", document.RecordId)
                .AddUrlSegment("fileId", document.FileId)
                .BuildHttpRequest();

            // endregion

            // Add the Authorisation header.

            request.AddOrUpdateAuthHeader(context.Data.AuthTokenType, context.Data.AuthAccessToken);

            using (var httpClient = this._webApi.CreateStandardHttpClient(new Uri(context.Data.ServerUrl)))
            {
                // Make an asynchronous request and get the document.
                Logger.Debug("Downloading document from: {0}", request.RequestUri);
                // ResponseHeadersRead returns as soon as the headers arrive, so the body can be
                // streamed in chunks and reported as progress instead of being buffered whole in
                // memory.
                var httpResponse = await httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);

                // Check if there are any errors returned.
                if (httpResponse.IsSuccessStatusCode)
                {
                    // The total size comes from the Content-Disposition header, not from
                    // Content-Length. It seeds the progress total before any bytes are read.
                    var size = httpResponse.Content.Headers.ContentDisposition.Size;
                    var downloadProgress = new BytesProgress(size);
                    // The first report has zero completed bytes, so a progress UI can show the
                    // total before data starts to flow.
                    progress?.Report(downloadProgress);

                    // The file is opened ReadWrite and written from its start.
                    await using (var destination = await myFile.OpenAsync(FileAccess.ReadWrite, cancellationToken))
                    {
                        using (var source = new BinaryReader(await httpResponse.Content.ReadAsStreamAsync()))
                        {
                            // The body is read 32768 bytes at a time. Each chunk is written and
                            // then reported, so progress advances in steps of up to 32 KB. For
                            // example, a 100,000-byte file gives reports at 32768, 65536, 98304
                            // and 100000.
                            const int chunkSize = 32768;
                            byte[] bytes;
                            // ReadBytes returns a shorter array near the end and an empty one at
                            // end of stream, and the empty array ends the loop.
                            while ((bytes = source.ReadBytes(chunkSize)).Length > 0)
                            {
                                // Cancellation is checked once per chunk, after the chunk is read
                                // and before it is written. Stopping leaves whatever was already
                                // written in the file.
                                if (cancellationToken.IsCancellationRequested)
                                {
                                    break;
                                }

                                destination.Write(bytes, 0, bytes.Length);
                                // The same BytesProgress instance is mutated and re-reported, so a
                                // receiver that keeps a reference sees later values.
                                downloadProgress.CompletedBytes += bytes.Length;
                                progress?.Report(downloadProgress);
                            }
                        }
                    }
                }
                else
                {                    
                    // ReasonPhrase is logged here, not the numeric code, even though the text says
                    // "Response Code".
                    var myMessage =
                        $"Error downloading document attachment - http Response Code: {httpResponse.ReasonPhrase}";
                    Logger.Error($"ExpressFeedbackService: {myMessage}");

                    // Only 404 gets the "not found" message. Every other failing status, including
                    // 401 and 500, shares the general error message.
                    if (httpResponse.StatusCode == System.Net.HttpStatusCode.NotFound)
                    {
                        results.Add(new NotificationItem(AppResources.MessageDownloadNotFound));
                    }
                    else
                    {
                        results.Add(new NotificationItem(AppResources.MessageDownloadGeneralError));
                    }
                }
            }

            return myFile;
        }

        #region IExpressFeedbackService Members

        /// <summary>
        /// Returns a <see cref="Notification"/> of any errors encountered.
        /// </summary>
        /// <param name="workOrderId"></param>
        /// <param name="recordFileId"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async Task<Notification> DeleteWorkOrderAttachment(
            long workOrderId, long recordFileId,
            IOperationContext<WorkManagerContext> context)
        {
            // Note: variables results, fields must be referenced using "this." syntax.
            var results = new Notification();
            // Each exception is handed to the context together with results, so the caller always
            // gets a Notification back and never an exception.
            try
            {
                using (var restClient = this._webApi.CreateAuthRestClient(context.AsAuthOperation()))
                {
                    // Obtain the hyperlink data.
                    var link = await this._hypermedia.DeleteWorkOrderAttachmentAction(context.Data.ServerUrl,
                        context.Data.ServerConnectionName);

                    // region - Pass on the request (value) to the http request builder.

                    var request = (RestRequest) RequestBuilder.CreateFor(link)
                        .AddUrlSegment("recordId", workOrderId)
                        .AddUrlSegment("fileId", recordFileId);
                    // endregion
                    var additionalResult = await restClient.Delete(request);
                    // Server notifications are only collected on failure. A successful delete adds
                    // nothing, so an empty result means success.
                    if (!additionalResult.IsValid())
                    {
                        results.AddRange(additionalResult.Data.Extract());
                    }
                }
            }
            catch (Exception ex)
            {
                context.HandleOperationException("ExpressFeedbackService.DeleteWorkOrderAttachment", ex, results);
            }

            return results;
        }

        public async Task<Notification> DeleteWorkOrderDowntimeAsync(
            WorkOrderDowntime workOrderDowntime,
            IOperationContext<WorkManagerContext> context)
        {
            // A downtime that has never been saved to the server has no ServerId, and the delete
            // URL cannot be built without one.
            Check.Assert<ArgumentException>(workOrderDowntime.ServerId.HasValue,
                () => "workOrderDowntime.ServerId must have a value.");

            // Note: variables results, fields must be referenced using "this." syntax.
            var results = new Notification();
            try
            {
                using (var restClient = this._webApi.CreateAuthRestClient(context.AsAuthOperation()))
                {
                    // Obtain the hyperlink data.
                    var link = await this._hypermedia.DeleteWorkOrderDowntimeAction(context.Data.ServerUrl,
                        context.Data.ServerConnectionName);

                    // region - Pass on the request (value) to the http request builder.

                    var request = (RestRequest) RequestBuilder.CreateFor(link)
                        .AddUrlSegment("workOrderId", workOrderDowntime.ParentServerId)
                        .AddUrlSegment("downtimeId", workOrderDowntime.ServerId);
                    // endregion
                    var additionalResult = await restClient.Delete(request);
                    if (!additionalResult.IsValid())
                    {
                        results.AddRange(additionalResult.Data.Extract());
                    }
                }
            }
            catch (Exception ex)
            {
                context.HandleOperationException("ExpressFeedbackService.DeleteWorkOrderDowntimeAsync", ex, results);
            }

            return results;
        }

        /// <summary>
        /// Returns a <see cref="Notification"/> of any errors encountered.
        /// </summary>
        /// <param name="spare"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async Task<Notification> DeleteWorkTaskSpareAsync(
            WorkTaskSpare spare,
            IOperationContext<WorkManagerContext> context)
        {
            // A spare must already exist on the server. Without a ServerId, the workTaskSpareId
            // segment of the URL cannot be filled.
            Check.Assert<ArgumentException>(spare.ServerId.HasValue,
                () => "spare.ServerId must have a value.");

            // Note: variables results, fields must be referenced using "this." syntax.
            var results = new Notification();
            try
            {
                using (var restClient = this._webApi.CreateAuthRestClient(context.AsAuthOperation()))
                {
                    // Obtain the hyperlink data.
                    var link = await this._hypermedia.DeleteWorkTaskSpareAction(context.Data.ServerUrl,
                        context.Data.ServerConnectionName);
                    // region - Pass on the request (value) to the http request builder.

                    var request = (RestRequest) RequestBuilder.CreateFor(link)
                        .AddUrlSegment("workOrderId", spare.WorkOrderServerId)
                        .AddUrlSegment("workTaskId", spare.ParentServerId)
                        .AddUrlSegment("workTaskSpareId", spare.ServerId);
                    // endregion
                    var additionalResult = await restClient.Delete(request);
                    if (!additionalResult.IsValid())
                    {
                        results.AddRange(additionalResult.Data.Extract());
                    }
                }
            }
            catch (Exception ex)
            {
                context.HandleOperationException("ExpressFeedbackService.DeleteWorkTaskSpareAsync", ex, results);
            }

            return results;
        }

        /// <summary>
        /// Returns the <see cref="WorkManagerProfile"/>.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="results"></param>
        /// <returns></returns>
        public async Task<WorkManagerProfile> GetMobileProfileAsync(
            IOperationContext<WorkManagerContext> context,
            Notification results)
        {
            // Stays null when the request fails or throws. Callers must look at results to learn
            // why.
            WorkManagerProfile result = null;

            try
            {
                using (var restClient = this._webApi.CreateAuthRestClient(context.AsAuthOperation()))
                {
                    // Obtain the hyperlink data.
                    var link = await this._hypermedia.FetchMobileProfileLink(context.Data.ServerUrl,
                        context.Data.ServerConnectionName);

                    // region - Pass on the request (value) to the http request builder.

                    var request = (RestRequest) RequestBuilder.CreateFor(link);

                    // endregion

                    var mobileProfileContainer = await restClient.GetMobileProfile(request);
                    // A failed call such as 403 adds a single failure message, and the profile is
                    // left null.
                    if (!mobileProfileContainer.IsValid()) // forbidden or otherwise did not work
                    {
                        results.Add(new NotificationItem(mobileProfileContainer.GetFailureMessage()));
                    }
                    else
                    {
                        result = mobileProfileContainer.Data.ToWorkManagerProfile();
                    }
                }
            }
            catch (Exception ex)
            {
                context.HandleOperationException("ExpressFeedbackService.GetMobileProfileAsync", ex, results);
            }

            return result;
        }

        /// <summary>
        /// Returns the <see cref="WorkOrder"/>.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="results"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async Task<WorkOrder> GetWorkOrderAsync(
            long id,
            Notification results,
            IOperationContext<WorkManagerContext> context)
        {
            try
            {
                using (var restClient = this._webApi.CreateAuthRestClient(context.AsAuthOperation()))
                {
                    // Obtain the hyperlink data.
                    var link = await this._hypermedia.GetWorkOrderLink(context.Data.ServerUrl,
                        context.Data.ServerConnectionName);

                    // region - Pass on the request (value) to the http request builder.

                    var request = (RestRequest) RequestBuilder.CreateFor(link)
                        .AddUrlSegment("id", id);

                    // endregion
                    var serverWorkOrder = (await restClient.GetItem<ServerWorkOrder>(request)).Item;
                    // GetItem can yield null, for example when the item is not found. The null
                    // propagates, and the method returns null without adding a notification.
                    var result = serverWorkOrder?.AsWorkOrder(context.Data.UserProfileConnectionId);

                    Logger.Debug($"ExpressFeedbackService - Get Work Order - {(result == null ? "not found" : "successful")}");
                    return result;
                }
            }
            catch (Exception ex)
            {
                // Notifies the user and logs the error.
                context.HandleOperationException("ExpressFeedbackService.GetWorkOrderAsync", ex, results);

                // Return the result object to the caller.
                return null;
            }
        }

        /// <summary>
        /// Returns the <see cref="AssetComponent"/>.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="results"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async Task<AssetComponent> GetAssetComponentAsync(
            long id,
            Notification results,
            IOperationContext<WorkManagerContext> context)
        {
            // Null here means the item was not found, the request failed or an exception occurred.
            // Only the exception case adds to results.
            AssetComponent assetComponent = null;

            try
            {
                using (var restClient = this._webApi.CreateAuthRestClient(context.AsAuthOperation()))
                {
                    // Obtain the hyperlink data.
                    var link = await this._hypermedia.GetAssetComponentInfoLink(context.Data.ServerUrl, context.Data.ServerConnectionName);

                    // region - Pass on the request (value) to the http request builder.

                    var request = (RestRequest)RequestBuilder.CreateFor(link).AddUrlSegment("id", id);

                    // endregion

                    var serverAssetComponent = (await restClient.GetItem<ServerAssetComponent>(request)).Item;

                    if (serverAssetComponent != null)
                    {
                        assetComponent = serverAssetComponent.AsAssetComponent(context.Data.UserProfileConnectionId);
                    }

                    Logger.Debug($"ExpressFeedbackService - Get Asset Component Info - {(assetComponent == null ? "not found" : "successful")}");
                }
            }
            catch (Exception ex)
            {
                context.HandleOperationException("ExpressFeedbackService.GetAssetComponentAsync", ex, results);
            }

            return assetComponent;
        }

        /// <summary>
        /// Returns a new id of any work labour item inserted, null otherwise.
        /// Returns a <see cref="Notification"/> of any errors encountered.
        /// </summary>
        /// <param name="labourItem"></param>
        /// <param name="results"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async Task<long?> InsertWorkLabourItemAsync(
            WorkTaskLabour labourItem,
            Notification results,
            IOperationContext<WorkManagerContext> context)
        {
            // Returns the new server id for the labour item, or null on any failure. The server
            // messages are collected in results in both cases.
            try
            {
                using (var restClient = this._webApi.CreateAuthRestClient(context.AsAuthOperation()))
                {
                    // Obtain the hyperlink data.
                    var link = await this._hypermedia.InsertWorkLabourAction(context.Data.ServerUrl,
                        context.Data.ServerConnectionName);
                    // Create the labour item data object.
                    var dto = new InsertWorkLabourItemDto
                    {
                        PerformedOn = labourItem.PerformedOn,
                        EstimatedDurationInMinutes = labourItem.EstimatedDurationInMinutes,
                        NormalTimeInMinutes = labourItem.NormalTime,
                        Overtime1InMinutes = labourItem.Overtime1,
                        Overtime2InMinutes = labourItem.Overtime2,
                        Overtime3InMinutes = labourItem.Overtime3,
                        StaffId = labourItem.ServerStaffMemberId
                    };
                    // region - Pass on the request (dto) to the http request builder.

                    var request = (RestRequest) RequestBuilder.CreateFor(link)
                        .AddUrlSegment("workOrderId", labourItem.ServerWorkOrderId)
                        .WithContent(dto); // object is posted to the http request for the hyperlink.
                    // endregion
                    var container = await restClient.Post(request);

                    // A null container is turned into an ArgumentException, which the catch below
                    // converts into a notification and a null return.
                    Check.Assert<ArgumentException>(container != null, () => "container was not returned");
                    // Notifications are collected even on success, so warnings returned with a 201
                    // still reach the user.
                    if (container.Data != null)
                    {
                        results.AddRange(container.Data.Extract());
                    }

                    // On success the new id is taken from the ResourceId response header, not from
                    // the body.
                    if (container.IsValid())
                    {
                        // 201 created with a header (Key = "ResourceId", Value = the resource id of created labour item).
                        var id = container.Response?.Headers?.GetValues("ResourceId")?.FirstOrDefault();
                        // A missing or non-numeric ResourceId throws, and the catch below turns
                        // that into a null return. The insert has then already happened on the
                        // server, but its id is not known here.
                        Check.Assert<ArgumentException>(id != null, () => $"ResourceId header was not returned");
                        // The parse result and the out variable are both used. newLabourItemId is
                        // only returned after TryParse has succeeded.
                        Check.Assert<ArgumentException>(long.TryParse(id, out var newLabourItemId),
                            () => $"ResourceId header returned is not a valid 64 bit integer");
                        return newLabourItemId;
                    }
                    else
                    {
                        // 409 conflict (server side modification) or 400/404/500 etc error.
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                context.HandleOperationException("ExpressFeedbackService.InsertWorkLabourItemAsync", ex, results);
                return null;
            }
        }

        /// <summary>
        /// Returns a new id of any work order downtime inserted, null otherwise.
        /// Returns a <see cref="Notification"/> of any errors encountered.
        /// </summary>
        /// <param name="workOrderDowntime"></param>
        /// <param name="results"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async Task<long?> InsertWorkOrderDowntimeAsync(
            WorkOrderDowntime workOrderDowntime,
            Notification results,
            IOperationContext<WorkManagerContext> context)
        {
            // Same pattern as the labour insert: the new id comes from the ResourceId header, and
            // null is returned on failure.
            try
            {
                using (var restClient = this._webApi.CreateAuthRestClient(context.AsAuthOperation()))
                {
                    // Obtain the hyperlink data.
                    var link = await this._hypermedia.InsertWorkOrderDowntimeAction(context.Data.ServerUrl,
                        context.Data.ServerConnectionName);
                    // Create the downtime data object.
                    var dto = new InsertWorkOrderDowntimeDto
                    {
                        DowntimeLossId = workOrderDowntime.TimeLossReasonServerId,
                        DownFrom = workOrderDowntime.DownFrom,
                        DownTo = workOrderDowntime.DownTo,
                        Notes = workOrderDowntime.Notes
                    };
                    // region - Pass on the request (dto) to the http request builder.

                    var request = (RestRequest) RequestBuilder.CreateFor(link)
                        .AddUrlSegment("workOrderId", workOrderDowntime.ParentServerId)
                        .WithContent(dto); // object is posted to the http request for the hyperlink.
                    // endregion
                    var container = await restClient.Post(request);

                    // A null container becomes an exception here, which the catch below converts
                    // into a notification and a null return.
                    Check.Assert<ArgumentException>(container != null, () => "container was not returned");
                    if (container.Data != null)
                    {
                        results.AddRange(container.Data.Extract());
                    }

                    if (container.IsValid())
                    {
                        // 201 created with a header (Key = "ResourceId", Value = the resource id of created downtime).
                        var id = container.Response?.Headers?.GetValues("ResourceId")?.FirstOrDefault();
                        Check.Assert<ArgumentException>(id != null, () => "ResourceId header was not returned");
                        Check.Assert<ArgumentException>(long.TryParse(id, out var newDowntimeId),
                            () => "ResourceId header returned is not a valid 64 bit integer");
                        return newDowntimeId;
                    }
                    else
                    {
                        // 409 conflict (server side modification) or 400/404/500 etc error.
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                context.HandleOperationException("ExpressFeedbackService.InsertWorkOrderDowntimeAsync", ex, results);
                return null;
            }
        }

        /// <summary>
        /// Returns a new id of any work task spare inserted, null otherwise.
        /// Returns a <see cref="Notification"/> of any errors encountered.
        /// </summary>
        /// <param name="spare"></param>
        /// <param name="results"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async Task<long?> InsertWorkTaskSpareAsync(
            WorkTaskSpare spare,
            Notification results,
            IOperationContext<WorkManagerContext> context)
        {
            // Which supplier and unit ids are sent depends on the item type. A stock item sends
            // neither, a coded non-stock item sends only the supplier, and every other type sends
            // both.
            long? unitId;
            long? supplierId;
            switch (spare.ItemType)
            {
                case WorkTaskSpareItemType.StockItem:
                    supplierId = null;
                    unitId = null;
                    break;
                case WorkTaskSpareItemType.CodedNonStockItem:
                    supplierId = spare.SupplierServerId;
                    unitId = null;
                    break;
                default:
                    supplierId = spare.SupplierServerId;
                    unitId = spare.UnitServerId;
                    break;
            }

            try
            {
                using (var restClient = this._webApi.CreateAuthRestClient(context.AsAuthOperation()))
                {
                    // Obtain the hyperlink data.
                    var link = await this._hypermedia.InsertWorkTaskSpareAction(context.Data.ServerUrl,
                        context.Data.ServerConnectionName);
                    // Create the spare data object.
                    var dto = new InsertWorkTaskSpareDto
                    {
                        ItemCode = spare.ItemCode,
                        ItemDescription = spare.ItemDescription,
                        ItemType = EnumExtensions.GetEnumEntityValue<int>(spare.ItemType),
                        QuantityRequired = spare.QuantityRequired.Value,
                        ApprovedQuantityRequired = spare.QuantityApproved.Value,
                        NettQuantityUsed = spare.QuantityUsed,
                        SupplierId = supplierId,
                        WarehouseItemStockItemId = spare.WarehouseItemServerId,
                        WarehouseItemWarehouseId = spare.WarehouseServerId,
                        UnitId = unitId,
                        UnitPriceInSourceCurrency = spare.UnitPrice
                    };

                    // Repeats the unit assignment for the types handled by the switch's default
                    // branch.
                    if (spare.ItemType != WorkTaskSpareItemType.StockItem && spare.ItemType != WorkTaskSpareItemType.CodedNonStockItem)
                    {
                        dto.UnitId = spare.UnitServerId;
                    }

                    // region - Pass on the request (dto) to the http request builder.

                    var request = (RestRequest) RequestBuilder.CreateFor(link)
                        .AddUrlSegment("workOrderId", spare.WorkOrderServerId)
                        .WithContent(dto); // object is posted to the http request for the hyperlink.
                    // endregion
                    var container = await restClient.Post(request);

                    // A null container becomes an exception here, which the catch below converts
                    // into a notification and a null return.
                    Check.Assert<ArgumentException>(container != null, () => "container was not returned");
                    if (container.Data != null)
                    {
                        results.AddRange(container.Data.Extract());
                    }

                    if (container.IsValid())
                    {
                        // 201 created with a header (Key = "ResourceId", Value = the resource id of created spare).
                        var id = container.Response?.Headers?.GetValues("ResourceId")?.FirstOrDefault();
                        Check.Assert<ArgumentException>(id != null, () => "ResourceId header was not returned");
                        Check.Assert<ArgumentException>(long.TryParse(id, out var newSpareId),
                            () => "ResourceId header returned is not a valid 64 bit integer");
                        return newSpareId;
                    }
                    else
                    {
                        // 409 conflict (server side modification) or 400/404/500 etc error.
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                context.HandleOperationException("ExpressFeedbackService.InsertWorkTaskSpareAsync", ex, results);
                return null;
            }
        }

        /// <summary>
        /// Returns whether work was started.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="workStartedOn"></param>
        /// <param name="gpsPosition"></param>
        /// <param name="reason"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async Task<Notification> StartAsync(
            long id,
            DateTime workStartedOn,
            string gpsPosition,
            string reason,
            IOperationContext<WorkManagerContext> context,
            long? preconfiguredReasonServerId,
            BarcodeInputMethodType? barcodeInputMethod)
        {
            // Note: variables results, fields must be referenced using "this." syntax.
            var results = new Notification();
            // Start, stop, pause, resume, read, submit and signoff all follow one shape. They post
            // a timestamped DTO, with the GPS position where given, to a hypermedia action, and
            // return every notification the server sends back. An empty Notification means the
            // server returned none.
            try
            {
                using (var restClient = this._webApi.CreateAuthRestClient(context.AsAuthOperation()))
                {
                    // Obtain the hyperlink data.
                    var link = await this._hypermedia.StartAction(context.Data.ServerUrl, context.Data.ServerConnectionName);
                    // The reason can be free text, a preconfigured reason id, or both. The barcode
                    // input method records how the work order was identified when it was started.
                    var startDto = new StartDto
                    {
                        WorkStartedOn = workStartedOn,
                        GpsPosition = gpsPosition,
                        Reason = reason,
                        PreconfiguredReasonServerId = preconfiguredReasonServerId,
                        BarcodeInputMethod = barcodeInputMethod,
                    };
                    // region - Pass on the request (value) to the http request builder.

                    var request = (RestRequest) RequestBuilder.CreateFor(link)
                        .AddUrlSegment("id", id)
                        .WithContent(startDto); // object is posted to the http request for the hyperlink.

                    // endregion
                    var container = await restClient.Post(request);
                    // The response notifications are collected whether or not the call succeeded,
                    // so warnings on success are kept too.
                    if (container.Data != null)
                    {
                        results.AddRange(container.Data.Extract());
                    }
                }
            }
            catch (Exception ex)
            {
                context.HandleOperationException("ExpressFeedbackService.StartAsync", ex, results);
            }

            return results;
        }

        /// <summary>
        /// Returns whether a work task was started.
        /// </summary>
        /// <param name="workOrderServerId"></param>
        /// <param name="workTaskServerId"></param>
        /// <param name="workStartedOn"></param>
        /// <param name="gpsPosition"></param>
        /// <param name="reason"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async Task<Notification> StartWorkTaskAsync(
            long workOrderServerId,
            long workTaskServerId,
            DateTime workStartedOn,
            string gpsPosition,
            string reason,
            IOperationContext<WorkManagerContext> context,
            long? preconfiguredReasonServerId,
            BarcodeInputMethodType? barcodeInputMethod)
        {
            // Note: variables results, fields must be referenced using "this." syntax.
            var results = new Notification();
            try
            {
                using (var restClient = this._webApi.CreateAuthRestClient(context.AsAuthOperation()))
                {
                    // Obtain the hyperlink data.
                    var link = await this._hypermedia.StartWorkTaskAction(context.Data.ServerUrl,
                        context.Data.ServerConnectionName);
                    var startDto = new StartDto
                    {
                        WorkStartedOn = workStartedOn,
                        GpsPosition = gpsPosition,
                        Reason = reason,
                        PreconfiguredReasonServerId = preconfiguredReasonServerId,
                        BarcodeInputMethod = barcodeInputMethod,
                    };
                    // region - Pass on the request (values) to the http request builder.

                    var request = (RestRequest) RequestBuilder.CreateFor(link)
                        .AddUrlSegment("workOrderId", workOrderServerId)
                        .AddUrlSegment("id", workTaskServerId)
                        .WithContent(startDto); // object is posted to the http request for the hyperlink

                    // endregion
                    var container = await restClient.Post(request);
                    if (container.Data != null)
                    {
                        results.AddRange(container.Data.Extract());
                    }
                }
            }
            catch (Exception ex)
            {
                context.HandleOperationException("ExpressFeedbackService.StartWorkTaskAsync", ex, results);
            }

            return results;
        }

        /// <summary>
        /// Returns whether work was stopped.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="workStoppedOn"></param>
        /// <param name="gpsPosition"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async Task<Notification> StopAsync(
            long id,
            DateTime workStoppedOn,
            string gpsPosition,
            IOperationContext<WorkManagerContext> context)
        {
            // Note: variables results, fields must be referenced using "this." syntax.
            var results = new Notification();
            try
            {
                using (var restClient = this._webApi.CreateAuthRestClient(context.AsAuthOperation()))
                {
                    // Obtain the hyperlink data.
                    var link = await this._hypermedia.StopAction(context.Data.ServerUrl, context.Data.ServerConnectionName);
                    var stopDto = new StopDto {WorkStoppedOn = workStoppedOn, GpsPosition = gpsPosition};
                    // region - Pass on the request (value) to the http request builder.

                    var request = (RestRequest) RequestBuilder.CreateFor(link)
                        .AddUrlSegment("id", id)
                        .WithContent(stopDto); // object is posted to the http request for the hyperlink.

                    // endregion
                    var container = await restClient.Post(request);
                    if (container.Data != null)
                    {
                        results.AddRange(container.Data.Extract());
                    }
                }
            }
            catch (Exception ex)
            {
                context.HandleOperationException("ExpressFeedbackService.StopAsync", ex, results);
            }

            return results;
        }

        /// <summary>
        /// Returns whether the time was paused.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="workPausedOn"></param>
        /// <param name="gpsPosition"></param>
        /// <param name="reason"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async Task<Notification> PauseAsync(
            long id,
            DateTime workPausedOn,
            string gpsPosition,
            string reason,
            IOperationContext<WorkManagerContext> context,
            long? preconfiguredReasonServerId)
        {
            // Note: variables results, fields must be referenced using "this." syntax.
            var results = new Notification();
            try
            {
                using (var restClient = this._webApi.CreateAuthRestClient(context.AsAuthOperation()))
                {
                    // Obtain the hyperlink data.
                    var link = await this._hypermedia.PauseAction(context.Data.ServerUrl, context.Data.ServerConnectionName);
                    var pauseDto = new PauseDto
                    {
                        WorkPausedOn = workPausedOn,
                        GpsPosition = gpsPosition,
                        Reason = reason,
                        PreconfiguredReasonServerId = preconfiguredReasonServerId
                    };
                    // region - Pass on the request (value) to the http request builder.

                    var request = (RestRequest) RequestBuilder.CreateFor(link)
                        .AddUrlSegment("id", id)
                        .WithContent(pauseDto); // object is posted to the http request for the hyperlink.

                    // endregion
                    
                    var container = await restClient.Post(request);
                    if (container.Data != null)
                    {
                        results.AddRange(container.Data.Extract());
                    }
                }
            }
            catch (Exception ex)
            {
                context.HandleOperationException("ExpressFeedbackService.PauseAsync", ex, results);
            }

            return results;
        }

        /// <summary>
        /// Returns whether the work was resumed.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="workResumedOn"></param>
        /// <param name="gpsPosition"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async Task<Notification> ResumeWorkOrderAsync(
            long id,
            DateTime workResumedOn,
            string gpsPosition,
            IOperationContext<WorkManagerContext> context)
        {
            // Note: variables results, fields must be referenced using "this." syntax.
            var results = new Notification();
            try
            {
                using (var restClient = this._webApi.CreateAuthRestClient(context.AsAuthOperation()))
                {
                    // Obtain the hyperlink data.
                    var link = await this._hypermedia.ResumeAction(context.Data.ServerUrl, context.Data.ServerConnectionName);
                    var resumeDto = new ResumeWorkOrderDto { WorkResumedOn = workResumedOn, GpsPosition = gpsPosition };
                    // region - Pass on the request (value) to the http request builder.

                    var request = (RestRequest) RequestBuilder.CreateFor(link)
                        .AddUrlSegment("id", id)
                        .WithContent(resumeDto); // object is posted to the http request for the hyperlink.

                    // endregion

                    var container = await restClient.Post(request);
                    if (container.Data != null)
                    {
                        results.AddRange(container.Data.Extract());
                    }
                }
            }
            catch (Exception ex)
            {
                context.HandleOperationException("ExpressFeedbackService.ResumeWorkOrderAsync", ex, results);
            }

            return results;
        }

        /// <summary>
        /// Returns whether the work order is read.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="workReadOn"></param>
        /// <param name="gpsPosition"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async Task<Notification> ReadWorkOrderAsync(
            long id,
            DateTime workReadOn,
            string gpsPosition,
            IOperationContext<WorkManagerContext> context)
        {
            // Note: variables results, fields must be referenced using "this." syntax.
            var results = new Notification();
            try
            {
                using (var restClient = this._webApi.CreateAuthRestClient(context.AsAuthOperation()))
                {
                    // Obtain the hyperlink data.
                    var link = await this._hypermedia.ReadAction(context.Data.ServerUrl,
                        context.Data.ServerConnectionName);
                    var readDto = new ReadWorkOrderDto { WorkReadOn = workReadOn, GpsPosition = gpsPosition };
                    // region - Pass on the request (value) to the http request builder.

                    var request = (RestRequest) RequestBuilder.CreateFor(link)
                        .AddUrlSegment("id", id)
                        .WithContent(readDto); // object is posted to the http request for the hyperlink.

                    // endregion

                    var container = await restClient.Post(request);
                    if (container.Data != null)
                    {
                        results.AddRange(container.Data.Extract());
                    }
                }
            }
            catch (Exception ex)
            {
                context.HandleOperationException("ExpressFeedbackService.ReadWorkOrderAsync", ex, results);
            }

            return results;
        }

        /// <summary>
        /// Returns whether the work order was submitted.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="workSubmittedOn"></param>
        /// <param name="gpsPosition"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async Task<Notification> SubmitWorkOrderAsync(
            long id,
            DateTime workSubmittedOn,
            string gpsPosition,
            IOperationContext<WorkManagerContext> context)
        {
            // Note: variables results, fields must be referenced using "this." syntax.
            var results = new Notification();
            try
            {
                using (var restClient = this._webApi.CreateAuthRestClient(context.AsAuthOperation()))
                {
                    // Obtain the hyperlink data.
                    var link = await this._hypermedia.SubmitAction(context.Data.ServerUrl,
                        context.Data.ServerConnectionName);
                    var submitDto = new SubmitWorkOrderDto { WorkSubmittedOn = workSubmittedOn, GpsPosition = gpsPosition };
                    // region - Pass on the request (value) to the http request builder.

                    var request = (RestRequest) RequestBuilder.CreateFor(link)
                        .AddUrlSegment("id", id)
                        .WithContent(submitDto); // object is posted to the http request for the hyperlink.

                    // endregion
                    var container = await restClient.Post(request);
                    if (container.Data != null)
                    {
                        results.AddRange(container.Data.Extract());
                    }
                }
            }
            catch (Exception ex)
            {
                context.HandleOperationException("ExpressFeedbackService.SubmitWorkOrderAsync", ex, results);
            }

            return results;
        }

        /// <summary>
        /// Returns whether the work was signed off.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="signedOffOn"></param>
        /// <param name="gpsPosition"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async Task<Notification> SignoffAsync(
            long id,
            DateTime signedOffOn,
            string gpsPosition,
            IOperationContext<WorkManagerContext> context)
        {
            // Note: variables results, fields must be referenced using "this." syntax.
            var results = new Notification();
            try
            {
                using (var restClient = this._webApi.CreateAuthRestClient(context.AsAuthOperation()))
                {
                    // Obtain the hyperlink data.
                    var link = await this._hypermedia.SignoffAction(context.Data.ServerUrl, context.Data.ServerConnectionName);
                    var signoffDto = new SignoffDto {SignedOffOn = signedOffOn, GpsPosition = gpsPosition};
                    // region - Pass on the request (value) to the http request builder.

                    var request = (RestRequest) RequestBuilder.CreateFor(link)
                        .AddUrlSegment("id", id)
                        .WithContent(signoffDto); // object is posted to the http request for the hyperlink.

                    // endregion
                    var container = await restClient.Post(request);
                    if (container.Data != null)
                    {
                        results.AddRange(container.Data.Extract());
                    }
                }
            }
            catch (Exception ex)
            {
                context.HandleOperationException("ExpressFeedbackService.SignoffAsync", ex, results);
            }

            return results;
        }

        /// <summary>
        /// Returns a <see cref="Notification"/> of any errors encountered.
        /// </summary>
        /// <param name="labourItem"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async Task<Notification> SaveWorkLabourItemAsync(
            WorkTaskLabour labourItem,
            IOperationContext<WorkManagerContext> context)
        {
            // An update needs the labour item's server id to build the URL.
            Check.Assert<ArgumentException>(labourItem.ServerId.HasValue,
                () => "labourItem.ServerId must have a value.");

            // Note: variables results, fields must be referenced using "this." syntax.
            var results = new Notification();
            try
            {
                using (var restClient = this._webApi.CreateAuthRestClient(context.AsAuthOperation()))
                {
                    // Obtain the hyperlink data.
                    var link = await this._hypermedia.UpdateWorkLabourAction(context.Data.ServerUrl,
                        context.Data.ServerConnectionName);
                    // Create the labour item data object.
                    var dto = new SaveWorkLabourItemDto
                    {
                        Version = labourItem.Version,
                        PerformedOn = labourItem.PerformedOn,
                        EstimatedDurationInMinutes = labourItem.EstimatedDurationInMinutes,
                        NormalTimeInMinutes = labourItem.NormalTime,
                        Overtime1InMinutes = labourItem.Overtime1,
                        Overtime2InMinutes = labourItem.Overtime2,
                        Overtime3InMinutes = labourItem.Overtime3,
                        StaffId = labourItem.ServerStaffMemberId
                    };
                    // region - Pass on the request (dto) to the http request builder.

                    var request = (RestRequest) RequestBuilder.CreateFor(link)
                        .AddUrlSegment("workOrderId", labourItem.ServerWorkOrderId)
                        .AddUrlSegment("id", labourItem.ServerId)
                        .WithContent(dto); // object is posted to the http request for the hyperlink.

                    // endregion

                    var container = await restClient.Put(request);
                    if (container.Data != null)
                    {
                        results.AddRange(container.Data.Extract());
                    }
                }
            }
            catch (Exception ex)
            {
                context.HandleOperationException("ExpressFeedbackService.SaveWorkLabourItemAsync", ex, results);
            }

            return results;
        }

        /// <summary>
        /// Returns a new id of any temporary document uploaded from the device.
        /// </summary>
        /// <param name="dataStream"></param>
        /// <param name="results"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async Task<string> UploadTemporaryDocumentAsync(Stream dataStream, Notification results, IOperationContext<WorkManagerContext> context)
        {
            // Stays null on failure. On success it holds the ResourceId header as a string,
            // without parsing. InsertWorkOrderAsync later matches this id against
            // TemporaryFileName when it binds documents.
            string serverTemporaryDocumentId = null;
            try
            {
                // Disposing the StreamContent also disposes dataStream, so the caller cannot reuse
                // the stream after this call.
                using (var dataContent = new StreamContent(dataStream))
                {
                    // Content-Length is taken from the stream length, so the stream must be
                    // seekable and positioned at its start.
                    dataContent.Headers.ContentLength = dataStream.Length;
                    // Obtain the hyperlink data.
                    var link = await this._hypermedia.UploadTemporaryDocumentAction(context.Data.ServerUrl,
                        context.Data.ServerConnectionName);
                    // region - Pass on the request to the http request builder.

                    var request = RequestBuilder.CreateFor(link).BuildHttpRequest();

                    // endregion
                    // Add the Authorisation header.

                    request.AddOrUpdateAuthHeader(context.Data.AuthTokenType, context.Data.AuthAccessToken);

                    // This uses a plain HttpClient with the one-hour timeout instead of the REST
                    // client, so the auth header is added to the request by hand above.
                    using (var httpClient = this._webApi.CreateStandardHttpClient(new Uri(context.Data.ServerUrl), this._fileUploadTimeout))
                    {
                        request.Content = dataContent;
                        var response = await httpClient.SendAsync(request);
                        if (response.IsSuccessStatusCode)
                        {
                            // 201 created with a header (Key = "ResourceId", Value = the resource id of uploaded document).
                            serverTemporaryDocumentId = response.Headers.GetValues("ResourceId").FirstOrDefault();
                        }
                        else
                        {
                            // Error bodies are parsed as a notification container, so a non-JSON
                            // error body throws and is reported through the catch.
                            var container = await ParseNotificationContainer(response);
                            results.AddRange(container.Extract());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                context.HandleOperationException("ExpressFeedbackService.UploadTemporaryDocumentAsync", ex, results);
            }

            return serverTemporaryDocumentId;
        }

        /// <summary>
        /// Returns a new id for any work order document uploaded from the device.
        /// </summary>
        /// <param name="workOrderId"></param>
        /// <param name="dataStream"></param>
        /// <param name="fileName"></param>
        /// <param name="serverDocumentId"></param>
        /// <param name="documentVersion"></param>
        /// <param name="action"></param>
        /// <param name="results"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async Task<long?> SaveWorkOrderAttachmentAsync(
            long workOrderId,
            Stream dataStream, string fileName,
            long? serverDocumentId,
            int documentVersion,
            CrudAction action,
            Notification results,
            IOperationContext<WorkManagerContext> context)
        {
            long? serverId = null;
            // Only an insert yields a new server id. An update always returns null, and its errors
            // go into results.
            if (action == CrudAction.Insert)
            {
                // Insert
                serverId = await this.InsertWorkOrderAttachmentAsync(workOrderId, dataStream, fileName, results, context);
            }
            else
            {
                // Update
                await this.UpdateWorkOrderAttachmentAsync(workOrderId, dataStream, fileName, serverDocumentId, documentVersion, results, context);
            }

            return serverId;
        }

        /// <summary>
        /// Returns a <see cref="Notification"/> of any errors encountered.
        /// </summary>
        /// <param name="workOrderTask"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async Task<Notification> SaveWorkTaskAsync(
            WorkTask workOrderTask,
            IOperationContext<WorkManagerContext> context)
        {
            // Note: variables results, fields must be referenced using "this." syntax.
            var results = new Notification();
            try
            {
                using (var restClient = this._webApi.CreateAuthRestClient(context.AsAuthOperation()))
                {
                    // The builder picks PATCH or PUT and the field set from the server version. A
                    // null container or a null Data adds nothing.
                    var container = await this.BuildAndSendSaveWorkOrderTaskRequest(context, workOrderTask, restClient);
                    if (container?.Data != null)
                    {
                        results.AddRange(container.Data.Extract());
                    }
                    // else the http request failed
                }
            }
            catch (Exception ex)
            {
                context.HandleOperationException("ExpressFeedbackService.SaveWorkTaskAsync", ex, results);
            }

            return results;
        }

        /// <summary>
        /// Returns a <see cref="Notification"/> of any errors encountered.
        /// </summary>
        /// <param name="workOrder"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async Task<Notification> SaveWorkOrderAsync(
            WorkOrder workOrder,
            IOperationContext<WorkManagerContext> context)
        {
            // Note: variables results, fields must be referenced using "this." syntax.
            var results = new Notification();
            try
            {
                using (var restClient = this._webApi.CreateAuthRestClient(context.AsAuthOperation()))
                {
                    // The fields sent depend on what the connected server version supports. See
                    // BuildAndSendSaveWorkOrderRequest.
                    var container = await this.BuildAndSendSaveWorkOrderRequest(context, workOrder, restClient);
                    if (container?.Data != null)
                    {
                        results.AddRange(container.Data.Extract());
                    }
                    // else the http request failed
                }
            }
            catch (Exception ex)
            {
                context.HandleOperationException("ExpressFeedbackService.SaveWorkOrderAsync", ex, results);
            }

            return results;
        }

        /// <summary>
        /// Returns a <see cref="Notification"/> of any errors encountered.
        /// </summary>
        /// <param name="spare"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async Task<Notification> UpdateWorkTaskSpareAsync(
            WorkTaskSpare spare,
            IOperationContext<WorkManagerContext> context)
        {
            // Patching a spare needs its server id for the URL.
            Check.Assert<ArgumentException>(spare.ServerId.HasValue,
                () => "spare.ServerId must have a value.");

            // Note: variables results, fields must be referenced using "this." syntax.
            var results = new Notification();
            try
            {
                using (var restClient = this._webApi.CreateAuthRestClient(context.AsAuthOperation()))
                {
                    var container = await this.BuildAndSendPatchWorkTaskSpareRequest(context, spare, restClient);
                    if (container?.Data != null)
                    {
                        results.AddRange(container.Data.Extract());
                    }
                    // else the http request failed
                }
            }
            catch (Exception ex)
            {
                context.HandleOperationException("ExpressFeedbackService.UpdateWorkTaskSpareAsync", ex, results);
            }

            return results;
        }

        /// <summary>
        /// Returns a <see cref="Notification"/> of any errors encountered.
        /// </summary>
        /// <param name="workOrderDowntime"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async Task<Notification> SaveWorkOrderDowntimeAsync(
            WorkOrderDowntime workOrderDowntime,
            IOperationContext<WorkManagerContext> context)
        {
            // Note: variables results, fields must be referenced using "this." syntax.
            var results = new Notification();
            try
            {
                using (var restClient = this._webApi.CreateAuthRestClient(context.AsAuthOperation()))
                {
                    // When the server version does not support downtimes, the builder sends
                    // nothing. It returns an empty container, which adds no notifications.
                    var container = await this.BuildAndSendSaveWorkOrderDowntimeAsyncRequest(context, workOrderDowntime, restClient);
                    if (container?.Data != null)
                    {
                        results.AddRange(container.Data.Extract());
                    }
                    // else the http request failed
                }
            }
            catch (Exception ex)
            {
                context.HandleOperationException("ExpressFeedbackService.SaveWorkOrderDowntimeAsync", ex, results);
            }

            return results;
        }

        /// <summary>
        /// Returns a <see cref="Notification"/> of any errors encountered.
        /// </summary>
        /// <param name="workOrderDowntime"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async Task<Notification> UpdateWorkOrderDowntimeAsync(
            WorkOrderDowntime workOrderDowntime,
            IOperationContext<WorkManagerContext> context)
        {
            // A patch needs the downtime's server id for the URL.
            Check.Assert<ArgumentException>(workOrderDowntime.ServerId.HasValue,
                () => "workOrderDowntime.ServerId must have a value.");

            // Note: variables results, fields must be referenced using "this." syntax.
            var results = new Notification();
            try
            {
                using (var restClient = this._webApi.CreateAuthRestClient(context.AsAuthOperation()))
                {
                    var container = await this.BuildAndSendPatchWorkOrderDowntimeRequest(context, workOrderDowntime, restClient);
                    if (container?.Data != null)
                    {
                        results.AddRange(container.Data.Extract());
                    }
                    // else the http request failed
                }
            }
            catch (Exception ex)
            {
                context.HandleOperationException("ExpressFeedbackService.UpdateWorkOrderDowntimeAsync", ex, results);
            }

            return results;
        }

        /// <summary>
        /// Returns a <see cref="Notification"/> of any errors encountered.
        /// </summary>
        /// <param name="workOrderId"></param>
        /// <param name="serverDocumentId"></param>
        /// <param name="documentVersion"></param>
        /// <param name="fileName"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async Task<Notification> RenameWorkOrderAttachmentAsync(
            long workOrderId,
            long serverDocumentId,
            int documentVersion,
            string fileName,
            IOperationContext<WorkManagerContext> context)
        {
            // Note: variables results, fields must be referenced using "this." syntax.
            var results = new Notification();
            try
            {
                using (var restClient = this._webApi.CreateAuthRestClient(context.AsAuthOperation()))
                {
                    // Obtain the hyperlink data.
                    var link = await this._hypermedia.RenameWorkOrderAttachmentAction(context.Data.ServerUrl,
                        context.Data.ServerConnectionName);
                    // region - Pass on the request (value) to the http request builder.

                    var request = (RestRequest) RequestBuilder.CreateFor(link)
                        .AddUrlSegment("recordId", workOrderId)
                        .AddUrlSegment("fileId", serverDocumentId)
                        .WithContent(new RenameWorkOrderAttachmentDto {FileName = fileName, Version = documentVersion});

                    // endregion

                    var additionalResult = await restClient.Put(request);
                    // Messages are added only on failure, as in the delete methods.
                    if (!additionalResult.IsValid())
                    {
                        results.AddRange(additionalResult.Data.Extract());
                    }
                }
            }
            catch (Exception ex)
            {
                context.HandleOperationException("ExpressFeedbackService.RenameWorkOrderAttachmentAsync", ex, results);
            }

            return results;
        }

        /// <summary>
        /// Returns the <see cref="SystemOptions"/>.
        /// </summary>
        /// <param name="results"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async Task<SystemOptions> FetchSystemOptionsAsync(
            Notification results,
            IOperationContext<WorkManagerContext> context)
        {
            // Starts from a default SystemOptions, so a failed fetch still returns an object with
            // default values and a message in results.
            var systemOption = new SystemOptions();

            try
            {
                using (var restClient = this._webApi.CreateAuthRestClient(context.AsAuthOperation()))
                {
                    // Obtain the hyperlink data.
                    var link = await this._hypermedia.FetchSystemOptionsLink(context.Data.ServerUrl,
                        context.Data.ServerConnectionName);

                    // region - Pass on the request (value) to the http request builder.

                    var request = (RestRequest) RequestBuilder.CreateFor(link);

                    // endregion
                    var serverSystemOptionContainer = await restClient.GetEntity(request);
                    if (serverSystemOptionContainer.IsValid())
                    {
                        // Only the properties present in the server options are applied over the
                        // defaults.
                        var mobilePluginJSONOption = serverSystemOptionContainer.Data.Extract<ServerSystemOptions>();
                        systemOption.Apply(mobilePluginJSONOption);
                    }
                    else
                    {
                        results.Add(new NotificationItem(serverSystemOptionContainer.GetFailureMessage()));
                    }
                }
            }
            catch (Exception ex)
            {
                // Notifies the user and logs the error.
                context.HandleOperationException("ExpressFeedbackService.FetchSystemOptionsAsync", ex, results);
            }

            return systemOption;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Reads the whole body into memory before deserialising. Error bodies are expected to be
        /// small.
        /// </summary>
        private async Task<HttpNotificationContainer> ParseNotificationContainer(HttpResponseMessage response)
        {
            await using (var memoryStream = new MemoryStream(await response.Content.ReadAsByteArrayAsync()))
            {
                return memoryStream.Deserialize<HttpNotificationContainer>();
            }
        }

        /// <summary>
        /// Saves a downtime with a versioned PATCH, but only when the server version supports
        /// downtimes. Otherwise it returns an empty container and sends no request.
        /// </summary>
        private async Task<HttpNotificationMobileContainer> BuildAndSendSaveWorkOrderDowntimeAsyncRequest(
            IOperationContext<WorkManagerContext> context,
            WorkOrderDowntime workOrderDowntime,
            IRestClient restClient)
        {
            var container = new HttpNotificationMobileContainer();
            if (Mxp.App.Features.CanUseDowntimes(context.Data.UserProfileConnectionServerVersion))
            {
                var patchContainer = new HttpPatchContainer();
                // The version goes with the patch so the server can reject a change made over a
                // newer copy.
                patchContainer.Version = workOrderDowntime.Version;

                // All four editable fields are always replaced, even when they have not changed.
                patchContainer.NewReplaceOperation("DownFrom", workOrderDowntime.DownFrom);
                patchContainer.NewReplaceOperation("DownTo", workOrderDowntime.DownTo);
                patchContainer.NewReplaceOperation("DowntimeLossId", workOrderDowntime.TimeLossReasonServerId);
                patchContainer.NewReplaceOperation("Notes", workOrderDowntime.Notes);

                // Obtain the hyperlink data.
                var link = await this._hypermedia.SaveWorkOrderDowntimeAction(
                    context.Data.ServerUrl, 
                    context.Data.ServerConnectionName, 
                    HttpMethodExtensions.Patch);

                // region - Pass on the request to the http request builder.

                var request = (RestRequest) RequestBuilder.CreateFor(link)
                    .AddUrlSegment("workOrderId", workOrderDowntime.ParentServerId)
                    .AddUrlSegment("id", workOrderDowntime.ServerId)
                    .WithContent(patchContainer);

                container = await restClient.Patch(request);
            }

            return container;
        }

        /// <summary>
        /// Makes the required web service/rest request and returns the container.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="workOrderDowntime"></param>
        /// <param name="restClient"></param>
        /// <returns></returns>
        private async Task<HttpNotificationMobileContainer> BuildAndSendPatchWorkOrderDowntimeRequest(
            IOperationContext<WorkManagerContext> context,
            WorkOrderDowntime workOrderDowntime,
            IRestClient restClient)
        {
            var patchContainer = new HttpPatchContainer();
            patchContainer.Version = workOrderDowntime.Version;

            patchContainer.NewReplaceOperation("DownFrom", workOrderDowntime.DownFrom);
            patchContainer.NewReplaceOperation("DownTo", workOrderDowntime.DownTo);
            patchContainer.NewReplaceOperation("DowntimeLossId", workOrderDowntime.TimeLossReasonServerId);
            patchContainer.NewReplaceOperation("Notes", workOrderDowntime.Notes);

            // Obtain the hyperlink data.
            var link = await this._hypermedia.UpdateWorkOrderDowntimeAction(
                context.Data.ServerUrl,
                context.Data.ServerConnectionName);

            // region - Pass on the request to the http request builder.

            var request = (RestRequest) RequestBuilder.CreateFor(link.Href, HttpMethodExtensions.Patch)
                .AddUrlSegment("workOrderId", workOrderDowntime.ParentServerId)
                .AddUrlSegment("downtimeId", workOrderDowntime.ServerId)
                .WithContent(patchContainer);

            // endregion
            return await restClient.Patch(request);
        }

        /// <summary>
        /// Patches only the quantities and the unit price of a spare. The identifying fields set at
        /// insert are not sent again.
        /// </summary>
        private async Task<HttpNotificationMobileContainer> BuildAndSendPatchWorkTaskSpareRequest(
            IOperationContext<WorkManagerContext> context,
            WorkTaskSpare spare,
            IRestClient restClient)
        {
            var place = new HttpPatchContainer();
            place.Version = spare.Version;

            // These values are passed as they stand, including nulls, so a null replaces the
            // server value.
            place.NewReplaceOperation("QuantityRequired", spare.QuantityRequired);
            place.NewReplaceOperation("ApprovedQuantityRequired", spare.QuantityApproved);
            place.NewReplaceOperation("UnitPriceInSourceCurrency", spare.UnitPrice);
            place.NewReplaceOperation("NettQuantityUsed", spare.QuantityUsed);

            // Obtain the hyperlink data.
            var link = await this._hypermedia.UpdateWorkTaskSpareAction( 
                context.Data.ServerUrl, 
                context.Data.ServerConnectionName);
            
            // region - Pass on the request to the http request builder.

            var request = (RestRequest) RequestBuilder.CreateFor(link.Href, HttpMethodExtensions.Patch)
                .AddUrlSegment("workOrderId", spare.WorkOrderServerId)
                .AddUrlSegment("workTaskId", spare.ParentServerId)
                .AddUrlSegment("workTaskSpareId", spare.ServerId)
                .WithContent(place);

            // endregion
            return await restClient.Patch(request);
        }

        /// <summary>
        /// Picks the richest save the connected server version supports. The checks run from the
        /// newest feature to the oldest: type of work adds Code and TypeOfWorkId, spares phase 2
        /// adds Notes, failure analysis adds the failure fields, and anything older falls back to a
        /// PUT of four fields. Keep the order when adding a branch, or a newer server will be sent
        /// a smaller field set.
        /// </summary>
        private async Task<HttpNotificationMobileContainer> BuildAndSendSaveWorkOrderRequest(
            IOperationContext<WorkManagerContext> context,
            WorkOrder workOrder,
            IRestClient restClient)
        {
            HttpNotificationMobileContainer container;
            // This branch sends the phase-2 fields plus Code and TypeOfWorkId.
            if (Mxp.App.Features.CanAddWorkOrderTypeOfWork(context.Data.UserProfileConnectionServerVersion))
            {
                var patchContainer = new HttpPatchContainer();
                patchContainer.Version = workOrder.Version;

                patchContainer.NewReplaceOperation("CompletedOn", workOrder.CompletedOn);
                patchContainer.NewReplaceOperation("WorkStartedOn", workOrder.WorkStartedOn);
                patchContainer.NewReplaceOperation("ContractorWorkPerformed", workOrder.ContractorWorkPerformed);
                patchContainer.NewReplaceOperation("FailureTypeId", workOrder.FailureTypeServerId);
                patchContainer.NewReplaceOperation("FailureId", workOrder.FailureServerId);
                patchContainer.NewReplaceOperation("RootCauseId", workOrder.RootCauseServerId);
                patchContainer.NewReplaceOperation("RepairTypeId", workOrder.RepairTypeServerId);
                patchContainer.NewReplaceOperation("FailedComponentId", workOrder.FailedComponentServerId);
                patchContainer.NewReplaceOperation("Notes", workOrder.Notes);
                patchContainer.NewReplaceOperation("Code", workOrder.Code);
                patchContainer.NewReplaceOperation("TypeOfWorkId", workOrder.TypeOfWorkServerId);

                // Obtain the hyperlink data.
                var link = await this._hypermedia.SaveWorkOrderAction(
                    context.Data.ServerUrl,
                    context.Data.ServerConnectionName,
                    HttpMethodExtensions.Patch);
                // region - Pass on the request to the http request builder.

                var request = (RestRequest) RequestBuilder.CreateFor(link.Href, HttpMethodExtensions.Patch)
                    .AddUrlSegment("id", workOrder.ServerId)
                    .WithContent(patchContainer);
                // endregion
                container = await restClient.Patch(request);
            }
            else if (Mxp.App.Features.CanAddAndEditSparesPhase2(context.Data.UserProfileConnectionServerVersion))
            {
                var patchContainer = new HttpPatchContainer();
                patchContainer.Version = workOrder.Version;

                patchContainer.NewReplaceOperation("CompletedOn", workOrder.CompletedOn);
                patchContainer.NewReplaceOperation("WorkStartedOn", workOrder.WorkStartedOn);
                patchContainer.NewReplaceOperation("ContractorWorkPerformed", workOrder.ContractorWorkPerformed);
                patchContainer.NewReplaceOperation("FailureTypeId", workOrder.FailureTypeServerId);
                patchContainer.NewReplaceOperation("FailureId", workOrder.FailureServerId);
                patchContainer.NewReplaceOperation("RootCauseId", workOrder.RootCauseServerId);
                patchContainer.NewReplaceOperation("RepairTypeId", workOrder.RepairTypeServerId);
                patchContainer.NewReplaceOperation("FailedComponentId", workOrder.FailedComponentServerId);
                patchContainer.NewReplaceOperation("Notes", workOrder.Notes);

                // Obtain the hyperlink data.
                var link = await this._hypermedia.SaveWorkOrderAction(
                    context.Data.ServerUrl,
                    context.Data.ServerConnectionName,
                    HttpMethodExtensions.Patch);
                // region - Pass on the request to the http request builder.

                var request = (RestRequest) RequestBuilder.CreateFor(link.Href, HttpMethodExtensions.Patch)
                    .AddUrlSegment("id", workOrder.ServerId)
                    .WithContent(patchContainer);
                // endregion
                container = await restClient.Patch(request);
            }
            else if (Mxp.App.Features.CanAddWorkOrderFailureAnalysis(context.Data.UserProfileConnectionServerVersion))
            {
                var patchContainer = new HttpPatchContainer();
                patchContainer.Version = workOrder.Version;

                patchContainer.NewReplaceOperation("CompletedOn", workOrder.CompletedOn);
                patchContainer.NewReplaceOperation("WorkStartedOn", workOrder.WorkStartedOn);

                patchContainer.NewReplaceOperation("ContractorWorkPerformed", workOrder.ContractorWorkPerformed);
                patchContainer.NewReplaceOperation("FailureTypeId", workOrder.FailureTypeServerId);
                patchContainer.NewReplaceOperation("FailureId", workOrder.FailureServerId);
                patchContainer.NewReplaceOperation("RootCauseId", workOrder.RootCauseServerId);
                patchContainer.NewReplaceOperation("RepairTypeId", workOrder.RepairTypeServerId);
                patchContainer.NewReplaceOperation("FailedComponentId", workOrder.FailedComponentServerId);

                // Obtain the hyperlink data.
                var link = await this._hypermedia.SaveWorkOrderAction(
                    context.Data.ServerUrl,
                    context.Data.ServerConnectionName,
                    HttpMethodExtensions.Patch);

                // region - Pass on the request to the http request builder.

                var request = (RestRequest) RequestBuilder.CreateFor(link.Href, HttpMethodExtensions.Patch)
                    .AddUrlSegment("id", workOrder.ServerId)
                    .WithContent(patchContainer);
                // endregion
                container = await restClient.Patch(request);
            }
            else
            {
                // Obtain the hyperlink data.
                var link = await this._hypermedia.SaveWorkOrderAction(
                    context.Data.ServerUrl, 
                    context.Data.ServerConnectionName,
                    HttpMethod.Put);
                // Create the put input object.
                var putInput = new SaveWorkOrderPutInput
                {
                    Version = workOrder.Version,
                    CompletedOn = workOrder.CompletedOn,
                    WorkStartedOn = workOrder.WorkStartedOn,
                    ContractorWorkPerformed = workOrder.ContractorWorkPerformed
                };

                // region - Pass on the request (value) to the http request builder.

                var request = (RestRequest) RequestBuilder.CreateFor(link)
                    .AddUrlSegment("id", workOrder.ServerId)
                    .WithContent(putInput); // object is posted to the http request for the hyperlink.
                // endregion
                container = await restClient.Put(request);
            }

            return container;
        }

        /// <summary>
        /// A task is saved by versioned PATCH with Notes when the server supports spares phase 2.
        /// Otherwise it is saved by PUT without Notes.
        /// </summary>
        private async Task<HttpNotificationMobileContainer> BuildAndSendSaveWorkOrderTaskRequest(
            IOperationContext<WorkManagerContext> context,
            WorkTask workOrderTask,
            IRestClient restClient)
        {
            HttpNotificationMobileContainer container;
            if (Mxp.App.Features.CanAddAndEditSparesPhase2(context.Data.UserProfileConnectionServerVersion))
            {
                var patchContainer = new HttpPatchContainer();
                patchContainer.Version = workOrderTask.Version;

                patchContainer.NewReplaceOperation("CompletedOn", workOrderTask.CompletedOn);
                patchContainer.NewReplaceOperation("CompletedOnMeterReading", workOrderTask.CompletedOnMeterReading);
                patchContainer.NewReplaceOperation("InspectionPassed", workOrderTask.InspectionPassed);

                patchContainer.NewReplaceOperation("IsComplete", workOrderTask.IsComplete);
                patchContainer.NewReplaceOperation("MonitoringPointReadingValue", workOrderTask.MonitoringPointReadingValue);
                patchContainer.NewReplaceOperation("Notes", workOrderTask.Notes);

                // Obtain the hyperlink data.
                var link = await this._hypermedia.SaveWorkTaskAction(
                    context.Data.ServerUrl,
                    context.Data.ServerConnectionName,
                    HttpMethodExtensions.Patch);
                // region - Pass on the request to the http request builder.

                var request = (RestRequest) RequestBuilder.CreateFor(link)
                    .AddUrlSegment("workOrderId", workOrderTask.ServerWorkOrderId)
                    .AddUrlSegment("id", workOrderTask.ServerId)
                    .WithContent(patchContainer);
                // endregion
                container = await restClient.Patch(request);
            }
            else
            {
                // Obtain the hyperlink data.
                var link = await this._hypermedia.SaveWorkTaskAction(
                    context.Data.ServerUrl,
                    context.Data.ServerConnectionName,
                    HttpMethod.Put);
                // Create the complete dto data object.
                var input = new SaveWorkTaskDto
                {
                    Version = workOrderTask.Version,
                    CompletedOn = workOrderTask.CompletedOn,
                    CompletedOnMeterReading = workOrderTask.CompletedOnMeterReading,
                    InspectionPassed = workOrderTask.InspectionPassed,
                    IsComplete = workOrderTask.IsComplete,
                    MonitoringPointReadingValue = workOrderTask.MonitoringPointReadingValue
                };

                // region - Pass on the request (dto) to the http request builder.

                var request = (RestRequest) RequestBuilder.CreateFor(link)
                    .AddUrlSegment("id", workOrderTask.ServerId)
                    .AddUrlSegment("workOrderId", workOrderTask.ServerWorkOrderId)
                    .WithContent(input); // object is posted to the http request for the hyperlink.
                // endregion
                container = await restClient.Put(request);
            }

            return container;
        }

        /// <summary>
        /// Uploads a new attachment for a work order. The file name travels as a "FileName" content
        /// header, and the new id is read from ResourceId.
        /// </summary>
        private async Task<long?> InsertWorkOrderAttachmentAsync(
            long workOrderId,
            Stream dataStream,
            string fileName,
            Notification results,
            IOperationContext<WorkManagerContext> context)
        {
            long? serverId = null;
            try
            {
                // Disposing the content also disposes the caller's stream.
                using (var dataContent = new StreamContent(dataStream))
                {
                    dataContent.Headers.Add("FileName", fileName);
                    // The stream length is read here, so the stream must support Length.
                    dataContent.Headers.ContentLength = dataStream.Length;

                    // Obtain the hyperlink data.
                    var link = await this._hypermedia.InsertWorkOrderAttachmentAction(
                        context.Data.ServerUrl,
                        context.Data.ServerConnectionName);

                    // region - Pass on the request to the http request builder.

                    var request = RequestBuilder.CreateFor(link)
                        .AddUrlSegment("recordId", workOrderId)
                        .BuildHttpRequest();
                    // endregion

                    // Add the Authorisation header.
                    request.AddOrUpdateAuthHeader(context.Data.AuthTokenType, context.Data.AuthAccessToken);

                    using (var httpClient = this._webApi.CreateStandardHttpClient(new Uri(context.Data.ServerUrl), this._fileUploadTimeout))
                    {
                        request.Content = dataContent;
                        var response = await httpClient.SendAsync(request);
                        if (response.IsSuccessStatusCode)
                        {
                            // 201 created with a header (Key = "ResourceId", Value = the resource id of uploaded document).
                            var id = response.Headers.GetValues("ResourceId").FirstOrDefault();
                            // The parse result is not checked, so the value returned is whatever
                            // TryParse left in recordFileId.
                            long.TryParse(id, out long recordFileId);
                            serverId = recordFileId;
                        }
                        else
                        {
                            var container = await ParseNotificationContainer(response);
                            results.AddRange(container.Extract());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                context.HandleOperationException("ExpressFeedbackService.InsertWorkOrderAttachmentAsync", ex, results);
            }

            return serverId;
        }

        /// <summary>
        /// Replaces an existing attachment's content. The "Version" header lets the server detect a
        /// stale copy. This method returns nothing, and errors go to results only.
        /// </summary>
        private async Task UpdateWorkOrderAttachmentAsync(
            long workOrderId,
            Stream dataStream,
            string fileName,
            long? serverDocumentId,
            int documentVersion,
            Notification results,
            IOperationContext<WorkManagerContext> context)
        {
            try
            {
                using (var dataContent = new StreamContent(dataStream))
                {
                    dataContent.Headers.Add("FileName", fileName);
                    dataContent.Headers.ContentLength = dataStream.Length;
                    // The version is sent as a content header, not in a body.
                    dataContent.Headers.Add("Version", documentVersion.ToString());

                    // Obtain the hyperlink data.
                    var link = await this._hypermedia.UpdateWorkOrderAttachmentAction(
                        context.Data.ServerUrl,
                        context.Data.ServerConnectionName);
                    // region - Pass on the request to the http request builder.

                    var request = RequestBuilder.CreateFor(link)
                        .AddUrlSegment("recordId", workOrderId)
                        .AddUrlSegment("fileId", serverDocumentId)
                        .BuildHttpRequest();

                    // endregion
                    // Add the Authorisation header.
                    request.AddOrUpdateAuthHeader(context.Data.AuthTokenType, context.Data.AuthAccessToken);

                    using (var httpClient = this._webApi.CreateStandardHttpClient(new Uri(context.Data.ServerUrl), this._fileUploadTimeout))
                    {
                        request.Content = dataContent;
                        var response = await httpClient.SendAsync(request);

                        if (!response.IsSuccessStatusCode)
                        {
                            var container = await ParseNotificationContainer(response);
                            results.AddRange(container.Extract());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                context.HandleOperationException("ExpressFeedbackService.UpdateWorkOrderAttachmentAsync", ex, results);
            }
        }

        /// <summary>
        /// Returns a new Id of any inserted work order, null otherwise.
        /// </summary>
        /// <param name="workOrder"></param>
        /// <param name="results"></param>
        /// <param name="context"></param>
        /// <param name="documents"></param>
        /// <returns></returns>
        public async Task<long?> InsertWorkOrderAsync(
            WorkOrder workOrder,
            List<WorkOrderDocument> documents,
            Notification results,
            IOperationContext<WorkManagerContext> context)
        {
            // Note: variables results, fields must be referenced using "this." syntax.

            var invalidIdMessage = !workOrder.ServerAssetId.HasValue ? nameof(workOrder.ServerAssetId) : null;
            // An asset id is required. Without one, no request is sent, a message is added, and
            // null is returned.
            if (!string.IsNullOrEmpty(invalidIdMessage))
            {
                var message = invalidIdMessage + " must have a value before submitting an insert request to the server.";
                results.Add(new NotificationItem(message));
                Logger.Error(message, "ExpressFeedbackService: InsertWorkOrderAsync failed.");
                return null;
            }

            var files = new List<FileDto>();
            // A null documents list is allowed, and the insert then sends no files.
            if (documents != null)
            {
                foreach (var item in documents)
                {
                    // Each file refers to an upload made earlier by UploadTemporaryDocumentAsync,
                    // through its temporary id. Every file is sent as not restricted.
                    files.Add(new FileDto{ TempFileName = item.ServerTemporaryDocumentId, FileName = item.FileName, IsRestricted = false});
                }
            }

            try
            {
                using (var restClient = this._webApi.CreateAuthRestClient(context.AsAuthOperation()))
                {
                    // Obtain the hyperlink data.
                    var link = await this._hypermedia.InsertWorkOrderAction(
                        context.Data.ServerUrl,
                        context.Data.ServerConnectionName);
                    // Create the work order data object.
                    var dto = new InsertWorkOrderDto
                    {
                        IsMine = workOrder.IsMine,
                        WorkRequired = workOrder.WorkRequired,
                        // ReSharper disable PossibleInvalidOperationException (checked above)
                        AssetId = (long) workOrder.ServerAssetId,
                        Code = workOrder.Code,
                        TypeOfWorkId = workOrder.TypeOfWorkServerId,
                        Files = files,
                        StaffId = workOrder.ServerStaffId
                        // ReSharper restore PossibleInvalidOperationException
                    };
                    // region - Pass on the request (dto) to the http request builder.

                    var request = (RestRequest) RequestBuilder.CreateFor(link)
                        .WithContent(dto); // object is posted to the http request for the hyperlink.

                    // endregion
                    var container = await restClient.Post(request);
                    Check.Assert<ArgumentException>(container != null, () => "container was not returned");
                    
                    // The body is read for document ids even when the status is not success, and
                    // only when documents were passed in.
                    if (!string.IsNullOrWhiteSpace(container?.Response?.Content) && documents != null)
                    {
                        var res = JsonConvert.DeserializeObject<InsertWorkOrderResponseDto>(container.Response.Content);

                        // update document server Id
                        foreach (var document in documents)
                        {
                            // Documents are matched by temporary id. A document with no match gets
                            // a null ServerId, overwriting any earlier value.
                            var temporaryDocument = res?.Documents?.FirstOrDefault(o => o.TemporaryFileName == document?.ServerTemporaryDocumentId);

                            document.ServerId = temporaryDocument?.ServerId;
                        }
                    }

                    if (container?.Data != null)
                    {
                        results.AddRange(container.Data.Extract());
                    }

                    // The work order id comes from the ResourceId header, while document ids come
                    // from the body above.
                    if (container.IsValid())
                    {
                        // 201 created with a header (Key = "ResourceId", Value = the resource id is the work order)
                        var id = container.Response?.Headers?.GetValues("ResourceId")?.FirstOrDefault();
                        
                        // A missing or bad header throws into the catch and returns null, even
                        // though the document ids above may already have been set.
                        Check.Assert<ArgumentException>(id != null, () => $"ResourceId header was not returned");
                        Check.Assert<ArgumentException>(long.TryParse(id, out var newWorkOrderId),
                            () => $"ResourceId header returned is not a valid 64 bit integer");
                        
                        return newWorkOrderId;
                    }
                    else
                    {
                        // 409 conflict (server side modification) or 400/404/500 etc error.
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                context.HandleOperationException("ExpressFeedbackService.InsertWorkOrderAsync", ex, results);
                return null;
            }
        }

        #endregion
    }
}
